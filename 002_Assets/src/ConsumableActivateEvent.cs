/// <summary>Raised when a consumable slot is activated.</summary>
public class ConsumableActivateEvent : Cueb
{
    public int consumableSlot;
}
