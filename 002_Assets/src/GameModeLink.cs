using System;
using UnityEngine;

/// <summary>
/// Defines a GameMode linked to another GameMode. The interaction is that the server that uses this data must prepare the environment for the other gameMode.
/// </summary>
[Serializable]
public class GameModeLink : ScriptableObject
{
    /// <summary>
    /// The game mode to be linked
    /// </summary>
    public GameModeImpl targetGameMode;

    /// <summary>
    /// The data that represents what must be preloaded in the pre-mutation server.
    /// </summary>
    public GameModePreloadData preloadingData = new GameModePreloadData();

    public override string ToString()
    {
        // Throws if targetGameMode is unassigned.
        return string.Format("{0} targetGameMode:{1}   {2}", base.ToString(), targetGameMode.name, preloadingData);
    }
}
