/// <summary>Asks the HUD to draw the crosshair this frame.</summary>
public class UIShouldRenderCrosshairEvent : TUUIEvent
{
}
