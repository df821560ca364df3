// SKELETON
public class EquipmentActivateEvent
{
}
