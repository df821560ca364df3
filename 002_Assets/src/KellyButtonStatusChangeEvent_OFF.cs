/// <summary>The selector HUD closed.</summary>
public class KellyButtonStatusChangeEvent_OFF : TUUIEvent
{
}
