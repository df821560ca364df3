/*
 * Serialized link from an asset to a game mode, resolved lazily through the GameModeProvider
 * singleton the first time GameMode is read. When modifications are set, the lookup needs a mode
 * with the same base name and the same set of modification names. Otherwise it looks the mode up
 * by plain name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
[Serializable]
public class GameModeReference
{
    [SerializeField]
    private GameModeImpl gameModeRef;
    [SerializeField]
    private List<GameModeModification> modifications;
    /// <summary>
    /// Cached lookup result, filled on the first read of GameMode.
    /// </summary>
    private IGameMode gameMode;
    private bool isReferenceLoadedFromProvider;
    public IGameMode GameMode
    {
        get
        {
            if(!isReferenceLoadedFromProvider)
            {
                if(modifications != null && modifications.Count > 0)
                {
                    GameModeQuery query = new GameModeQuery();
                    query.Add(GameModeQuery.MatchBaseName(gameModeRef.name));
                    query.Add(GameModeQuery.MatchModifications(modifications));
                    gameMode = RegistrySingleton<GameModeProvider>.instance.GetGameMode(query);
                }
                else
                {
                    gameMode = RegistrySingleton<GameModeProvider>.instance.GetGameMode(gameModeRef.name);
                }
                // The flag is set even when the lookup finds nothing, so a failed lookup is never
                // retried and the warning below is logged on every later read.
                isReferenceLoadedFromProvider = true;
            }
            if(gameMode == null)
            {
                string gameModeName = gameModeRef.name;
                string mods = string.Empty;
                CollectionUtil.ForEach<string>(modifications.Select<GameModeModification, string>((GameModeModification m) =>
                {
                    return m.name;
                }), delegate(string s)
                {
                    // Builds a bracketed list for the message; modifications named "A" and "B"
                    // become "[A][B]".
                    mods = mods + "[" + s + "]";
                });
                string message = string.Format("GameModeReference is trying to provide a reference to game mode \'{0}\' with \'{1}\' modifications, which does not exist on the GameModeProvider", gameModeName, mods);
                Logging.Logger.Warning<GameLog>(GameLog.GAME_MODE, new object[]{message});
            }
            return gameMode;
        }
    }
}
