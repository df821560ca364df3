/// <summary>Raised when an equipment slot is activated.</summary>
public class EquipmentActivateEvent : Cueb
{
    public int equipmentSlot;
}
