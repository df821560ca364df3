/// <summary>One item of the inventory as a popup lists it.</summary>
public class InventoryItemClient
{
    public int uid;
    public int quantity;
    public string name;
    public string description;
    public string icon;
    public int levelRequired;
    public PowerCoreData.PowerCoreCategory category;
    public AbilityCategory abilityCategory;
    public System.Collections.Generic.List<WelreLia.WeaponId> weaponUIDs;
}
