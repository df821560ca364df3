/// <summary>The locator boxes above players were hidden or shown again; the locator HUD redraws them.</summary>
public class RefreshLocatorHUDElements : TUUIEvent
{
}
