using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// example of a simple client-side script which works with the server-side script and allows customizing of game modes
/// </summary>
public class GameModeProviderClient : GameModeProvider
{
    public bool IsClientProviderValidatedWithServer { get; private set; }
    
    [RPC]
    public void SetAvailableGameModes(int [] nameHashCodes)
    {
        // NOTE: calling LoadGameModes might be to early; we might want the time at which a playerpawn is being moved to the position in the scene; this might be the best time to
        //       LoadGameModes might be okay iff this function may only be called while the GameModeManager is in a transitional state; otherwise the game may crash (I don't know that this is true atm, but it seems reasonable)
        LoadGameModes();

        availableGameModes = new List<IGameMode>();
        foreach (var gameMode in gameModes)
        {
            // This relies on string.GetHashCode giving the same value here as on the server; a
            // runtime with a different string hash would match no modes.
            if (Array.Exists(nameHashCodes,hashCode => hashCode == gameMode.name.GetHashCode()))
            {
                availableGameModes.Add(gameMode);
            }
        }

        IsClientProviderValidatedWithServer = true;
    }
}
