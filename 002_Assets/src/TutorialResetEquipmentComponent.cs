/// <summary>
/// An action that holds a chosen equipment slot and has no behaviour of its own.
/// </summary>
public class TutorialResetEquipmentComponent : TutorialActionComponent
{
	public enum EquipmentSlot
	{
		Equipment1, Equipment2, Equipment3, VehicleEquipment
	}
	public EquipmentSlot equipmentSlot;
}
