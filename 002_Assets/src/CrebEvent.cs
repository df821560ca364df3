/// <summary>Base of events sent on the EventDispatcher bus.</summary>
public class CrebEvent : TUUIEvent
{
}
