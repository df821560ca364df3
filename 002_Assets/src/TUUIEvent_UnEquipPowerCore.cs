// SKELETON
public class TUUIEvent_UnEquipPowerCore
{
}
