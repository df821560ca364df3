/// <summary>Raised when the local player's data has changed.</summary>
public class ClientEvent_PlayerUpdate : TUUIEvent
{
}
