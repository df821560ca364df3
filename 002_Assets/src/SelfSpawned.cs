/// <summary>The local player's bot spawned.</summary>
public class SelfSpawned : TUUIEvent
{
}
