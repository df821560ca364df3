/// <summary>Hides the HUD.</summary>
public class HideHudEvent : TUUIEvent
{
}
