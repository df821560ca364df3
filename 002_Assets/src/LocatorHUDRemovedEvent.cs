/// <summary>A locator HUD element went away.</summary>
public class LocatorHUDRemovedEvent : TUUIEvent
{
    public LocatorHUDComponent locatorHUDComponent;
}
