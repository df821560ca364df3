/// <summary>The local player's data changed.</summary>
public class LocalPlayerInfoChangedRecievedEvent : TUUIEvent
{
}
