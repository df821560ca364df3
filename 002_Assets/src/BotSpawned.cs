using UnityEngine;

/// <summary>Raised when a bot has spawned.</summary>
public class BotSpawned : TUUIEvent
{
    public GameObject bot;
}
