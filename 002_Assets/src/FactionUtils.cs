using Logging;

/// <summary>
/// This is the preferred class to use when determining which faction an object is associated with.
/// </summary>
public static class FactionUtils
{
    public static GameplayFactionId GetGameplayFactionFromFaction(Faction faction)
    {
        switch (faction)
        {
            case Faction.AUTOBOT: return GameplayFactionId.AUTOBOT;
            case Faction.DECEPTICON: return GameplayFactionId.DECEPTICON;
            // ATTACKER and DEFENDER have no counterpart here and map to NO_FACTION.
            default: return GameplayFactionId.NO_FACTION;
        }
    }

    public static Faction GetFactionFromGameplayFaction(GameplayFactionId gameplayFaction)
    {
        switch (gameplayFaction)
        {
            case GameplayFactionId.AUTOBOT: return Faction.AUTOBOT;
            case GameplayFactionId.DECEPTICON: return Faction.DECEPTICON;
            // Attacker and defender depend on the current game mode and come back UNKNOWN when
            // none defines them.
            case GameplayFactionId.ATTACKER: return GetAttackingFaction();
            case GameplayFactionId.DEFENDER: return GetDefendingFaction();
        }
        return Faction.UNKNOWN;
    }

    /// <summary>
    /// Gets the attacking faction in the round as defined by the current game mode.
    /// </summary>
    public static Faction GetAttackingFaction()
    {
        // GameModeManager.Get() must be non-null here; only a null GameMode is handled.
        IGameMode gameMode = GameModeManager.Get().GameMode;
        if (gameMode == null)
        {
            Logger.Warning(GameLog.GAME, "Unable to get attacking faction as game mode is null.");
            return Faction.UNKNOWN;
        }
        else
        {
            // Modes without a specific attacking faction have no attacker, so UNKNOWN is returned.
            if (gameMode.isSpecificFactionAttacking)
            {
                return gameMode.attackingFaction;
            }
        }
        return Faction.UNKNOWN;
    }

    /// <summary>
    /// Gets the defending faction in the round as defined by the current game mode.
    /// </summary>
    public static Faction GetDefendingFaction()
    {
        IGameMode gameMode = GameModeManager.Get().GameMode;
        if (gameMode == null)
        {
            Logger.Warning(GameLog.GAME, "Unable to get defending faction as game mode is null.");
            return Faction.UNKNOWN;
        }
        else
        {
            if (gameMode.isSpecificFactionAttacking)
            {
                //if not specific, attacker/defender isn't defined & there is no defender.
                switch (gameMode.attackingFaction)
                {
                    case Faction.AUTOBOT: return Faction.DECEPTICON;
                    case Faction.DECEPTICON: return Faction.AUTOBOT;
                }
            }
        }
        return Faction.UNKNOWN;
    }
}
