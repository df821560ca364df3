/// <summary>A locator HUD element appeared.</summary>
public class LocatorHUDAddedEvent : Cueb
{
    public LocatorHUDComponent locatorHUDComponent;
}
