/// <summary>Shows the HUD again.</summary>
public class ShowHudEvent : TUUIEvent
{
}
