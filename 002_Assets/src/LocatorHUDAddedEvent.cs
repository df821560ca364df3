/// <summary>A locator HUD element appeared.</summary>
public class LocatorHUDAddedEvent : TUUIEvent
{
    public LocatorHUDComponent locatorHUDComponent;
}
