/// <summary>Base of the TUUIEvent_* screen events sent on the event bus.</summary>
public class TUUIEvent : Cueb
{
}
