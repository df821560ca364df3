/// <summary>The local player has respawned.</summary>
public class RespawnCompleteEvent : TUUIEvent
{
}
