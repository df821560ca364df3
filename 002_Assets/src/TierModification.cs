/*
 * Describes a tier variant of a game mode. OnApply writes into the game mode held in gameMode: it
 * always overwrites the tier and the quick-match flag, and it overwrites lives, time limit,
 * skillscore tolerance and rewards only when the matching modify flag is set. Suffix gives the
 * tier label, and the support flags let this modification combine with modifications of other
 * types but never with a second TierModification.
 */
using System;

/// <summary>
/// Implementation of <see cref="TLModel.GameModeModification/> for deathmatch tier modification.
/// </summary>
public class TierModification : GameModeModification
{
    public GameModeTier tier;
    public bool isEnabledInQuickMatch;

    public bool modifyLives;
    public int lives;
    public bool modifyTimeLimit;
    public UnitySerializable.STimeSpan timeLimit;
    public bool modifySkillscoreTolerance;
    public float skillscoreTolerance;
    public bool modifyRewards;
    public GameModeRewards rewards;

    /// <summary>
    /// GetModifiedGameModeNames appends this after an underscore, so tier Two on a mode named Base
    /// gives "Base_Tier2"; a tier outside One to Three yields "Tier_Unsupported".
    /// </summary>
    public override String Suffix
    {
        get
        {
            switch (tier)
            {
                case GameModeTier.One:
                    return "Tier1";
                case GameModeTier.Two:
                    return "Tier2";
                case GameModeTier.Three:
                    return "Tier3";
                default:
                    return "Tier_Unsupported";
            }
        }
    }

    public override bool IsMultipleModificationsSupported
    {
        get { return true; }
    }

    public override bool IsSameTypeModificationsSupported
    {
        get { return false; }
    }

    public override bool IsModificationEnabledByDefault
    {
        get { return true; }
    }

    protected override void OnApply()
    {
        gameMode.Tier = tier;
        gameMode.IsEnabledInQuickMatch = isEnabledInQuickMatch;
        if (modifyLives) 
            gameMode.lives = lives;
        // The serialized STimeSpan is turned into a TimeSpan through the explicit conversion the
        // cast requires.
        if (modifyTimeLimit) 
            gameMode.timeLimit = (TimeSpan)timeLimit;
        if (modifySkillscoreTolerance) 
            gameMode.skillscoreTolerance = skillscoreTolerance;
        if (modifyRewards) 
            gameMode.rewards = rewards;
    }
}
