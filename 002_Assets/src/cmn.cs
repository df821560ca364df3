/*
 * Extension helpers that query a game mode's active modifications and expand a game mode asset
 * into modified variants. GetModificationCombinations builds the combinations of the available
 * modifications and filters them by each modification's support flags.
 * GetModifiedGameModeVariations clones the asset once per surviving combination and applies that
 * combination to the clone, while GetModifiedGameModeNames derives suffixed names from the same
 * combinations.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Useful common methods that work on <see cref="GameModeImpl/> assets.
/// </summary>
public static class GameModeModifications
{
    /// <summary>
    /// Matches subclasses of T too and returns the first in list order; a null mode or null active
    /// list gives null.
    /// </summary>
    public static T GetActiveModification<T>(this IGameMode a_gameMode) where T : GameModeModification
    {
        if (a_gameMode == null || a_gameMode.ActiveModifications == null)
            return null;

        return a_gameMode.ActiveModifications.FirstOrDefault(a_modification => a_modification is T) as T;
    }

    public static bool HasActiveModification<T>(this IGameMode a_gameMode) where T : GameModeModification
    {
        if (a_gameMode == null || a_gameMode.ActiveModifications == null)
            return false;

        return a_gameMode.ActiveModifications.Exists(a_modification => a_modification is T);
    }

    /// <summary>
    /// Only the list reference is tested, so a mode whose active list is empty still counts as
    /// modified.
    /// </summary>
    public static bool IsModifiedWithGameModeModification(this IGameMode a_gameMode)
    {
        return (a_gameMode.ActiveModifications != null);
    }

    public static List<GameModeImpl> GetModifiedGameModeVariations(this GameModeImpl a_gameMode)
    {
        var gameModeVariations = new List<GameModeImpl>();
        var modificationCombinations = GetModificationCombinations(a_gameMode);
        if (modificationCombinations != null)
        {
            foreach (var modifications in modificationCombinations)
            {
                // Each variation is a fresh copy, so applying modifications never touches the base
                // asset; the name is reset because Unity's Instantiate appends "(Clone)" to the
                // copy's name.
                var gameModeVariation = UnityEngine.Object.Instantiate(a_gameMode) as GameModeImpl;
                // The variation keeps the plain base name here; suffixed names come only from
                // GetModifiedGameModeNames.
                gameModeVariation.name = a_gameMode.name;
                gameModeVariation.BaseName = a_gameMode.name;
                foreach (var modification in modifications)
                    modification.Apply(gameModeVariation);

                // Set active modifications.
                gameModeVariation.ActiveModifications = modifications;
                gameModeVariations.Add(gameModeVariation);
            }
        }
        
        return gameModeVariations;
    }

    public static List<string> GetModifiedGameModeNames(this GameModeImpl a_gameMode)
    {
        var gameModeNames = new List<string>();
        var modificationCombinations = GetModificationCombinations(a_gameMode);
        if (modificationCombinations != null)
        {
            foreach (var modifications in modificationCombinations)
            {
                // For a mode named Base with the combination [tier Two], this loop produces
                // "Base_Tier2".
                string gameModeName = a_gameMode.name;
                foreach (var modification in modifications)
                    gameModeName += "_" + modification.Suffix;
                gameModeNames.Add(gameModeName);
            }
        }

        return gameModeNames;
    }

    /// <summary>
    /// Returns null when no modifications are available. The first filter drops any combination of
    /// two or more entries containing a modification that refuses multiples; the second drops any
    /// combination in which two entries share the exact runtime type and one of them refuses
    /// same-type pairing, so two TierModifications together are removed while a single one is kept.
    /// </summary>
    private static List<List<GameModeModification>> GetModificationCombinations(this IGameMode a_gameMode)
    {
        if (a_gameMode.AvailableModifications == null || a_gameMode.AvailableModifications.Count == 0)
            return null;

        // Nulls are removed first because the filters below call members and GetType on every
        // entry.
        CheckForNullModifications(a_gameMode);

        var modificationCombinations = a_gameMode.AvailableModifications.GetCombinations<GameModeModification>();
        // Multiple modifications support check.
        modificationCombinations = (from combination in modificationCombinations where !(combination.Exists(modification => !modification.IsMultipleModificationsSupported) && combination.Count() > 1) select combination).ToList();
        // Same type modifications support check.
        modificationCombinations = (from combination in modificationCombinations 
                                    where !combination.Exists(modification1 => !modification1.IsSameTypeModificationsSupported && combination.Count(modification2 => modification2.GetType() == modification1.GetType()) > 1) 
                                    select combination).ToList();
        
        return modificationCombinations;
    }

    private static void CheckForNullModifications(IGameMode a_gameMode)
    {
        if (a_gameMode.AvailableModifications == null)
            return;

        // RemoveAll edits the asset's own list in place and returns how many entries it dropped.
        int numOfNullModificationsRemoved = a_gameMode.AvailableModifications.RemoveAll(modification => modification == null);
        if (numOfNullModificationsRemoved > 0)
        {
            Logging.Logger.WarningConcat(GameLog.GAME_MODE, new object[] { a_gameMode.name, " contains ", numOfNullModificationsRemoved, " null modification(s). Please check the asset." });
        }
    }
}
