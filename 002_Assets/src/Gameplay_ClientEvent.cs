/// <summary>Raised when the local player respawns in a match.</summary>
public class Gameplay_ClientEvent : TUUIEvent
{
}
