using UnityEngine;

/// <summary>Raised when the local player's bot has been created.</summary>
public class BotCreated : TUUIEvent
{
    public GameObject bot;
}
