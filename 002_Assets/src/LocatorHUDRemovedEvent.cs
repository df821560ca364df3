/// <summary>A locator HUD element went away.</summary>
public class LocatorHUDRemovedEvent : Cueb
{
    public LocatorHUDComponent locatorHUDComponent;
}
