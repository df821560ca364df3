using UnityEngine;

/// <summary>Raised when the local player's bot has spawned, with the bot's object.</summary>
public class BotSpawnedEventData : TUUIEvent
{
    public GameObject bot;
}
