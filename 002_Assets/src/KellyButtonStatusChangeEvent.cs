/// <summary>The selector HUD opened.</summary>
public class KellyButtonStatusChangeEvent : TUUIEvent
{
}
