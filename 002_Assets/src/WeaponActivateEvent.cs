/// <summary>Raised when a weapon slot is activated.</summary>
public class WeaponActivateEvent : Cueb
{
    public int weaponSlot;
}
