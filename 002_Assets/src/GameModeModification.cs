using UnityEngine;

public abstract class GameModeModification : ScriptableObject
{
    public abstract string Suffix { get; }
    public abstract bool IsMultipleModificationsSupported { get; }
    public abstract bool IsSameTypeModificationsSupported { get; }
    public abstract bool IsModificationEnabledByDefault { get; }

    protected abstract void OnApply();

    protected GameModeImpl gameMode;

    /// <summary>
    /// Renames the mode with the suffix, for example "Mode" becomes "Mode_Challenge", then combines
    /// the default flag and calls OnApply. Applying the same modification twice appends the suffix
    /// twice.
    /// </summary>
    public void Apply(GameModeImpl gameMode)
    {
        // Only modifications listed on this game mode are applied; any other is logged and leaves
        // the mode unchanged.
        if (gameMode.AvailableModifications.Contains(this))
        {
            this.gameMode = gameMode;

            gameMode.name += "_" + Suffix;

            // A modification can turn the default off but never back on.
            gameMode.IsGameModeEnabledByDefault = gameMode.IsGameModeEnabledByDefault && IsModificationEnabledByDefault;

            OnApply();
        }
        else
        {
            Logging.Logger.Warning(GameLog.GAME_MODE, string.Format("Trying to apply an unsupported modification '{0}' to game mode '{1}'.", name, gameMode.name));
        }
    }
}
