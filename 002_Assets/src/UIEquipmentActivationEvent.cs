// SKELETON
public class UIEquipmentActivationEvent
{
}
