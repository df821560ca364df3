/// <summary>
/// Modification for CHALLENGE matchmaking
/// </summary>
public class ChallengeModeModification : GameModeModification
{
    /// <summary>
    /// All flags start false, so an asset that leaves them unset turns off quick match, skill
    /// scoring, rewards, stats, back fill and tracking for the mode it is applied to.
    /// </summary>
    public bool isEnabledInQuickMatch = false;
    public bool isSkillScoreEffected = false;
    public bool isGrantedActivityRewards = false;
    public bool isRewardsAwarded = false;
    public GameModeRewards rewards;
    public bool isStatsCollected = false;
    public bool isBackFilled = false;
    public bool isChampagneMomentsTracked = false;
    public bool isImbalancedTeamsBuffed = false;
    public bool isAbandonmentPenalized = false;
    public bool isPlayerRequriedToWaitForEvenTeams = false;
    public bool isAchievementsTracked = false;

    public MatchmakingType matchmakingType = MatchmakingType.CHALLENGE_PvP;

    public override string Suffix
    {
        get { return "Challenge"; }
    }

    public override bool IsMultipleModificationsSupported
    {
        get { return false; }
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
        // Instantiate makes a separate copy, so the edits below change only this mode's ruleset
        // and not the template asset that other modes may share.
        GameModeRulesetImpl gameModeRuleset = Instantiate(gameMode._gameModeTemplateRuleset) as GameModeRulesetImpl;
        // Unity names an instantiated copy with a "(Clone)" suffix, so the template's name is
        // copied back to keep it unchanged.
        gameModeRuleset.name = gameMode._gameModeTemplateRuleset.name;

        gameMode.IsEnabledInQuickMatch = isEnabledInQuickMatch;
        gameMode.IsGrantedActivityRewards = isGrantedActivityRewards;

        gameModeRuleset.influenceSkillScore = isSkillScoreEffected;
        gameModeRuleset.hasRewards = isRewardsAwarded;

        // Rewards are cleared rather than left alone, so a mode without awards never keeps rewards
        // set earlier.
        if (isRewardsAwarded)
        {
            gameMode.rewards = rewards;
        }
        else
        {
            gameMode.rewards = null;
        }

        gameModeRuleset.hasStatsCollection = isStatsCollected;
        gameModeRuleset.backFill = isBackFilled;
        gameModeRuleset.matchmakingType = matchmakingType;
        gameModeRuleset.IsImbalancedTeamsBuffed = isImbalancedTeamsBuffed;
        gameModeRuleset.IsAbandonmentPenalized = isAbandonmentPenalized;
        gameModeRuleset.IsPlayersRequiredToWaitForEvenTeams = isPlayerRequriedToWaitForEvenTeams;

        gameMode.IsChampagneMomentsTracked = isChampagneMomentsTracked;
        gameMode.IsAchievementsTracked = isAchievementsTracked;

        // Assigned last, so the ruleset-backed flags on gameMode still read the old ruleset until
        // this line.
        gameMode._gameModeTemplateRuleset = gameModeRuleset;
    }
}
