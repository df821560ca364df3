/*
 * Builds a tier-progression screen from the local player's tier, the map's tier and the player's
 * achievement stats, and publishes its titles, texts, progress ratios and icon names as
 * TUUIDataStore values under "TierProgression." keys. On Start and on each
 * TUUIEvent_PopulateTierProgression, SetupData asks GetCurrentTierProgressionState for a screen
 * mode plus the tier whose achievements to list. GetAchievementListFromTier then turns that tier's
 * configured achievement IDs into progress records, and each record becomes a spawned entry
 * widget. The mentor text, header and required-count line are chosen from the same mode and tier.
 * GetCurrentTierProgressionState also caches localUser, which SetupData reads later, so it must
 * run first.
 */
using UnityEngine;
using System.Collections.Generic;
using Logging;

public class UITierProgression : MonoBehaviour
{
    /// <summary>
    /// Dispatched to rebuild the screen; showContinue is written to the data store as
    /// TierProgression.ShowContinue.
    /// </summary>
    public class TUUIEvent_PopulateTierProgression : CrebEvent 
    {
        public bool showContinue;
    }

    /// <summary>
    /// tier1 to tier3 are chosen while playing outside the inner base; tierSuccess, tierFailed and
    /// tierComplete are chosen on return to the inner base.
    /// </summary>
    private enum TierProgressionState
    {
        invalid = -1,
        postTutorial = 0, // Used when player has never completed the first mission of the tutorial
        tier1 = 1,
        tier2 = 2,
        tier3 = 3,
        tierSuccess = 4, //  Player has completed ALL required missions and is ready to progress
        tierFailed = 5, //  Player did not complete the required achievements
        tierComplete = 6, //  Re-entrance after having completed all the tiers
    }

    TierProgressionState currentTierProgressionState = TierProgressionState.invalid;

    public Transform continueButtonTransform;
    public UIWidget spriteBGWidget;
    /// <summary>
    /// Cloned once per listed achievement as a child of progressionEntries, which is repositioned
    /// afterwards to centre the row.
    /// </summary>
    public GameObject       progressionEntryPrefab;
    public GameObject       progressionEntries;

    /// <summary>
    /// The int value of each entry is used as a UID both for GameItemDatabase lookups and for
    /// matching the player's AchievementStats.
    /// </summary>
    public List<WelreLia.Achievement> tier1Achievements = new List<WelreLia.Achievement>();
    public List<WelreLia.Achievement> tier2Achievements = new List<WelreLia.Achievement>();
    public List<WelreLia.Achievement> tier3Achievements = new List<WelreLia.Achievement>();

    /// <summary>
    /// Horizontal spacing in local units between spawned entries; also used to centre the row.
    /// </summary>
    private float entryWidth = 110;

    /// <summary>
    /// Used only to build the "Complete any N tier X challenges" text.
    /// </summary>
    private int tier1Required = 2;
    private int tier2Required = 4;
    private int tier3Required = 2;

    private GameObject localUser;
    private PlayerControlClient playerControlClient;

    /// <summary>
    /// Display record for one entry; progress and target are sums over all of an achievement's
    /// progress values, and target is set equal to progress once the achievement is complete.
    /// </summary>
    private class AchievementProgress
    {
        public bool complete = false;
        public float target = 0;
        public float progress = 0;
        public string icon;
        public TextID name;
        public TextID description;
        public string[] insert;
    }

    /// <summary>
    /// The list tier can differ from the mode: after a success it is the tier just finished, not
    /// the new one.
    /// </summary>
    private class StateData
	{
		public TierProgressionState state;
        public GameModeTier achievementListTier;
	}

    void Start()
    {
        EventDispatcher.instance.AddEventListener<TUUIEvent_PopulateTierProgression>(this, SetupData);
        // Builds the screen once straight away, with the continue button shown.
        SetupData(true);
    }

    /// <summary>
    /// Outside the inner base, free roam uses the player's tier and other rulesets use the map's
    /// tier. Inside it, the tier now is compared with the tier at the start of the last match:
    /// equal means failed, higher means success. Any unmatched combination is logged and mapped
    /// from the player's tier, so the returned state is never invalid. Side effect: sets localUser
    /// and playerControlClient.
    /// </summary>
    private StateData GetCurrentTierProgressionState()
    {
        // Stored in the field because SetupData's tierComplete step reads localUser after this
        // call.
        localUser = IGameUI.GetLocalUser();
        playerControlClient = localUser.GetComponentInChildren<PlayerControlClient>();
        NetworkUserClientState NUCS = localUser.GetComponent<NetworkUserClientState>();
        bool isInInnerBase = playerControlClient.IsInInnerBase();

        // Always true outside the inner base; inside, false sends the player to postTutorial
        // whatever the tiers are.
        bool hasPlayedTier1 = GetPlayedTier1(isInInnerBase, NUCS);

        GameModeTier lastPlayerTier = NUCS.Character.m_TierAtStartOfLastMatch;
        GameModeTier currentPlayerTier = NUCS.Character.m_Tier;
        GameModeTier currentMapTier = GameModeManagerClient.Get().GameMode.Tier;

        StateData state = new StateData();
        state.state = TierProgressionState.invalid;

        if ( isInInnerBase )
        {
            if ( !hasPlayedTier1 )
            {
                state.state = TierProgressionState.postTutorial;
                state.achievementListTier = GameModeTier.Invalid;
            }
            else if ( currentPlayerTier == GameModeTier.Complete )
            {
                // A finished player is shown tier three's achievements, the last list.
                state.state = TierProgressionState.tierComplete;
                state.achievementListTier = GameModeTier.Three;
            }
            else if ( currentPlayerTier == lastPlayerTier )
            {
                // Tier unchanged since the last match started, so the player stays on it and sees
                // that tier's list again.
                state.state = TierProgressionState.tierFailed;
                state.achievementListTier = currentPlayerTier;
            }
            else if ( currentPlayerTier > lastPlayerTier )
            {
                // Example: last match started at One, now Two, gives success with tier One's list,
                // the one that earned the promotion. A player tier below the last one matches no
                // branch and reaches the fallback.
                state.state = TierProgressionState.tierSuccess;
                state.achievementListTier = lastPlayerTier;
            }
        }
        else
        {
            // In free roam the player's own tier decides the mode; in any other ruleset the map's
            // tier decides it.
            IGameModeRuleset playerInNewTier = GameModeManager.Get().GameModeRuleset;
            if ( playerInNewTier.rulesetId == WelreLia.GameModeRulesetId.FreeRoam )
            {
                switch (currentPlayerTier)
                {
                    case GameModeTier.One:
                        state.state = TierProgressionState.tier1;
                        break;
                    case GameModeTier.Two:
                        state.state = TierProgressionState.tier2;
                        break;
                    case GameModeTier.Three:
                        state.state = TierProgressionState.tier3;
                        break;
                    default:
                        // Any other player tier, including Complete or Invalid, shows as
                        // tierComplete.
                        state.state = TierProgressionState.tierComplete;
                        break;
                }
                state.achievementListTier = currentPlayerTier;
            }
            else if (currentMapTier == GameModeTier.One)
            {
                state.state = TierProgressionState.tier1;
                state.achievementListTier = currentMapTier;
            }
            else if (currentMapTier == GameModeTier.Two)
            {
                state.state = TierProgressionState.tier2;
                state.achievementListTier = currentMapTier;
            }
            else if (currentMapTier == GameModeTier.Three)
            {
                state.state = TierProgressionState.tier3;
                state.achievementListTier = currentMapTier;
            }
            else if (currentMapTier == GameModeTier.Complete && currentPlayerTier == GameModeTier.Three)
            {
                // A player still on tier three on a Complete-tier map is shown tier three.
                state.state = TierProgressionState.tier3;
                state.achievementListTier = currentPlayerTier;
            }
        }

        // Fallback uses the same player-tier mapping as the free-roam branch.
        if (state.state == TierProgressionState.invalid)
        {
            Debug.LogError("Returning invalid state from the following properties:\n"
                         + "isInInnerBase(" + isInInnerBase + ")\n"
                         + "currentMapTier(" + currentMapTier + ")\n"
                         + "currentPlayerTier(" + currentPlayerTier + ")\n"
                         + "lastPlayerTier(" + lastPlayerTier + ")\n"
                         + "hasPlayedTier1(" + hasPlayedTier1 + ")");
            switch ( currentPlayerTier )
            {
                case GameModeTier.One:
                    state.state = TierProgressionState.tier1;
                    break;
                case GameModeTier.Two:
                    state.state = TierProgressionState.tier2;
                    break;
                case GameModeTier.Three:
                    state.state = TierProgressionState.tier3;
                    break;
                default:
                    state.state = TierProgressionState.tierComplete;
                    break;
            }
            state.achievementListTier = currentPlayerTier;
        }

        return state;
    }

    private void SetupData( TUUIEvent_PopulateTierProgression e )
    {
        SetupData(e.showContinue);
    }

    /// <summary>
    /// Default true matches the Start call; the event overload passes the event's flag.
    /// </summary>
    private void SetupData( bool showContinue = true )
    {
        Faction playerFaction = IGameUI.GetFactionClient();

        StateData data = GetCurrentTierProgressionState();
        TierProgressionState state = data.state;
        GameModeTier achievementListTier = data.achievementListTier;

        // Written before any early return, so the continue flag is set even if nothing else is.
        TUUIDataStore.instance.SetValue("TierProgression.ShowContinue", showContinue);
        if ( state == TierProgressionState.invalid )
        {
            return;
        }

        if ( state != TierProgressionState.postTutorial )
        {
            // Uses the list tier, not the mode; for tierSuccess this lists the tier just
            // completed.
            List<AchievementProgress> achievementList = GetAchievementListFromTier(achievementListTier);
            if ( achievementList == null )
            {
                Debug.LogError("Attempted to open UITierProgression, but couldn't get any achievements, Closing UI");
                // Hides the scene through the same event the continue button uses.
                OnContinueClick();
                return;
            }

            // Walks backwards and removes only children named with the AddedAchievement prefix,
            // clearing a previous build's entries while leaving the container's other children in
            // place.
            for (int i = progressionEntries.transform.childCount - 1; i >= 0; i--)
            {
                GameObject oldEntry = progressionEntries.transform.GetChild(i).gameObject;
                if (oldEntry.name.StartsWith("AddedAchievement"))
                {
                    Destroy(oldEntry);
                }
            }

            int index = 0;
            foreach(var achievementProgress in achievementList)
            {
                // The entry name doubles as a data-store key segment; e.g. the third entry's ratio
                // goes under "TierProgression.AddedAchievement2.Progress".
                GameObject achievementEntry = NGUITools.AddChild(progressionEntries, progressionEntryPrefab);
                achievementEntry.name = "AddedAchievement" + index;
                // Example: entryWidth 110 and index 2 give x = 220; z is -10.
                Vector3 pos = new Vector3(index * entryWidth, 0, -10);
                achievementEntry.transform.localPosition = pos;

                TUUIDataStore.instance.SetValue("TierProgression." + achievementEntry.name + ".Completed", achievementProgress.complete);
                // Ratio example: progress 3, target 4 gives 0.75; complete entries have target
                // equal to progress, so the ratio reads 1 when progress is non-zero.
                TUUIDataStore.instance.SetValue("TierProgression." + achievementEntry.name + ".Progress", achievementProgress.progress/achievementProgress.target);

                string text = TextManager.Text(achievementProgress.name);
                // With insert values present, the localised name is treated as a format string and
                // filled with them; the description below is handled the same way.
                if (achievementProgress.insert != null)
                {
                    text = string.Format(TextManager.Text(achievementProgress.name), achievementProgress.insert);
                }
                TUUIDataStore.instance.SetValue("TierProgression." + achievementEntry.name + ".Title", text);

                text = TextManager.Text(achievementProgress.description);
                if (achievementProgress.insert != null)
                {
                    text = string.Format(TextManager.Text(achievementProgress.description), achievementProgress.insert);
                }
                // Progress is rounded by the "0" format, e.g. 2.6 becomes "3", giving "3 / 5".
                TUUIDataStore.instance.SetValue("TierProgression." + achievementEntry.name + ".Description", text +
                    "\n\nProgress: " + achievementProgress.progress.ToString("0") + " / " + achievementProgress.target.ToString());

                TUUIDataStore.instance.SetValue("TierProgression." + achievementEntry.name + ".Icon", achievementProgress.icon);
                index++;
            }

            // Centres the row: with 4 entries the last sits at x = 330, so the container moves to
            // -165 and the entries span -165 to 165.
            progressionEntries.transform.localPosition = new Vector2(-((index - 1) * entryWidth) / 2, -125);

            string headerTitleText = GetHeaderTitleFromTier(achievementListTier);
            TUUIDataStore.instance.SetValue("TierProgression.ScreenTitle", headerTitleText);
            string requiredAchievementsText = GetRequiredAchievementsFromTier(achievementListTier);
            TUUIDataStore.instance.SetValue("TierProgression.RequiredAchievements", requiredAchievementsText);

            TUUIDataStore.instance.SetValue("TierProgression.ProgressPanelActive", true);

            // Tall layout for the achievement panel; the postTutorial branch uses a shorter
            // background and a higher button.
            continueButtonTransform.localPosition = new Vector3(355, -320, -10);
            spriteBGWidget.width = 1000;
            spriteBGWidget.height = 730;
        }
        else
        {
            // No achievement entries here; the progress panel is hidden and only the title and
            // mentor text show.
            TUUIDataStore.instance.SetValue("TierProgression.ScreenTitle", "Explore the base");
            TUUIDataStore.instance.SetValue("TierProgression.ProgressPanelActive", false);
            continueButtonTransform.localPosition = new Vector3(355, -85, -10);
            spriteBGWidget.width = 1000;
            spriteBGWidget.height = 485;
        }

        // Gets the list tier, so tier numbers in failure or success text are derived from that
        // tier.
        string mentorChat = GetMentorChat(state, playerFaction, achievementListTier);
        TUUIDataStore.instance.SetValue("TierProgression.MentorChat", mentorChat);

        // Any faction other than AUTOBOT gets the second icon.
        if (playerFaction == Faction.AUTOBOT)
        {
            TUUIDataStore.instance.SetValue("TierProgression.MentorIcon", "HUD_Comic_Prowl");
        }
        else
        {
            TUUIDataStore.instance.SetValue("TierProgression.MentorIcon", "HUD_Comic_Switchblade");
        }

        // Records the complete screen as viewed, only while the flag is still false; localUser was
        // cached by GetCurrentTierProgressionState.
        if ( state == TierProgressionState.tierComplete )
        {
            NetworkUserClientState NUCS = localUser.GetComponent<NetworkUserClientState>();
            if ( NUCS.Character.m_ViewedTierCompleteScreen == false )
            {
                TUUIConnectorClient TUUIcc = localUser.GetComponent<TUUIConnectorClient>();
                TUUIcc.SetViewedTierCompleteScreen();
            }
        }
    }

    /// <summary>
    /// Returns an empty list, not null, when any link from the local user down to the achievement
    /// stats is missing. For each configured achievement it finds the player's stat with the same
    /// UID, sums its progress values, and derives completion and the current target from the
    /// AchievementData. Achievements missing from the database are logged and skipped, so the list
    /// can be shorter than the configured one.
    /// </summary>
    private List<AchievementProgress> GetAchievementListFromTier( GameModeTier tier )
    {
        List<AchievementProgress> list = new List<AchievementProgress>();

        GameObject user = IGameUI.GetLocalUser();
        if ( !user )
        {
            Logger.Error(UILog.UI_SCENES, "Couldn't get reference to local user, cannot sort achievement list" );
            return list;
        }

        NetworkUserClientState NUCS = user.GetComponent<NetworkUserClientState>();
        if ( !NUCS )
        {
            Logger.Error(UILog.UI_SCENES, "Couldn't get reference to networkUserClientState, cannot sort achievement list");
            return list;
        }

        CharacterData characterData = NUCS.Character;
        if ( characterData == null )
        {
            Logger.Error(UILog.UI_SCENES, "Couldn't get reference to characterData, cannot sort achievement list");
            return list;
        }

        CommanderStats commanderStats = characterData.commanderStats;
        if ( commanderStats == null )
        {
            Logger.Error(UILog.UI_SCENES, "Couldn't get reference to commanderStats, cannot sort achievement list");
            return list;
        }

        AchievementStats[] achievementStats = commanderStats.m_Achievements;
        if ( achievementStats == null)
        {
            Logger.Error(UILog.UI_SCENES, "Couldn't get reference to achievementStats, cannot sort achievement list");
            return list;
        }

        // One and Two choose their own lists; every other tier, including Complete and Invalid,
        // uses tier three's list.
        List<WelreLia.Achievement> currentAchievs = tier3Achievements;
        if (tier == GameModeTier.One)
        {
            currentAchievs = tier1Achievements;
        }
        else if ( tier == GameModeTier.Two )
        {
            currentAchievs = tier2Achievements;
        }
        else if ( tier == GameModeTier.Three )
        {
            currentAchievs = tier3Achievements;
        }

        foreach ( var currentAchievement in currentAchievs )
        {
            // Stays null when the player has no stat for this achievement; totalProgress stays 0
            // and null is passed on to GetTierForValue.
            float[] progress = null;
            float totalProgress = 0;
            foreach (var achievementStat in achievementStats)
            {
                AchievementData currAchievementData = GameItemDatabase.GetItem<AchievementData>(achievementStat.m_Uid);
                // A stat counts only if its UID also exists in the database and equals the
                // configured ID; the first match wins.
                if (currAchievementData != null && ((int)currentAchievement) == achievementStat.m_Uid)
                {
                    progress = new float[achievementStat.m_Progress.Length];
                    for (int i = 0; i < achievementStat.m_Progress.Length; i++)
                    {
                        progress[i] = achievementStat.m_Progress[i];
                        totalProgress += achievementStat.m_Progress[i];
                    }
                    break;
                }
            }

            AchievementData achievementData = GameItemDatabase.GetItem<AchievementData>( (int)currentAchievement );
            if ( achievementData != null )
            {
                AchievementProgress progess = new AchievementProgress();

                int tierForValue = achievementData.GetTierForValue( progress );
                if (achievementData.m_Tiers == null)
                {
                    progess.complete = false;
                }
                else
                {
                    // Complete when the returned tier index equals m_Tiers.Length, one past the
                    // last valid index; e.g. 3 tiers and a result of 3.
                    progess.complete = tierForValue == achievementData.m_Tiers.Length;
                }
                progess.description = achievementData.m_LocalisedDescriptionTextID;
                progess.icon = achievementData.m_Icon;
                progess.insert = achievementData.m_DefaultInsert;
                progess.name = achievementData.m_LocalisedNameTextID;
                progess.progress = totalProgress;

                float totalTarget = 0;
                // Target is the sum of that tier's ValueToReach, e.g. {5, 5} gives 10; an
                // out-of-range index, including the complete case equal to Length, leaves it 0.
                if (achievementData.m_Tiers != null &&
                    tierForValue > -1 &&
                    tierForValue < achievementData.m_Tiers.Length)
                {
                    if (achievementData.m_Tiers[tierForValue].m_ValueToReach != null)
                    {
                        for (int i = 0; i < achievementData.m_Tiers[tierForValue].m_ValueToReach.Length; i++)
                        {
                            totalTarget += achievementData.m_Tiers[tierForValue].m_ValueToReach[i];
                        }
                    }
                }
                progess.target = totalTarget;

                if (progess.complete == true)
                {
                    // A complete entry shows full, with text such as "12 / 12".
                    progess.target = totalTarget = totalProgress;
                }
                list.Add( progess );
            }
            else
            {
                string errorMessage = "Couldn't get achievement data from UID " + (int)currentAchievement;
                Logger.Error(UILog.UI_SCENES, errorMessage );
            }
        }

        return list;
    }

    /// <summary>
    /// Picks the mentor line from the mode. Only failure and success texts take a number: failure
    /// is formatted with the list tier plus one, success with plus two, so success names the tier
    /// after the one whose list is shown.
    /// </summary>
    private string GetMentorChat( TierProgressionState state, Faction faction, GameModeTier tier )
    {
        if ( state == TierProgressionState.postTutorial )
        {
            if (faction == Faction.AUTOBOT)
            {
                return TextManager.Text(TextID.TierAutobotTutorialTransition);
            }
            else
            {
                return TextManager.Text(TextID.TierDecepticonTutorialTransition);
            }
        }
        else if (state == TierProgressionState.tier1)
        {
            return TextManager.Text(TextID.Tier1EntryDesc);
        }
        else if (state == TierProgressionState.tier2)
        {
            return TextManager.Text(TextID.Tier2EntryDesc);
        }
        else if (state == TierProgressionState.tier3)
        {
            return TextManager.Text(TextID.Tier3EntryDesc);
        }
        else if ( state == TierProgressionState.tierComplete )
        {
            return TextManager.Text(TextID.TierPassStateFinalDesc);
        }
        else if ( state == TierProgressionState.tierFailed )
        {
            return string.Format(TextManager.Text(TextID.TierFailStateDesc), (int)tier + 1 );
        }
        else if (state == TierProgressionState.tierSuccess)
        {
            return string.Format(TextManager.Text(TextID.TierPassStateDesc), (int)tier + 2 );
        }

        // Reached only for invalid, which GetCurrentTierProgressionState does not return.
        return string.Empty;
    }

    /// <summary>
    /// The displayed number is the enum value plus one; tiers other than One to Three give an empty
    /// title.
    /// </summary>
    private string GetHeaderTitleFromTier( GameModeTier tier )
    {
        if ( tier == GameModeTier.One )
        {
            return "TIER " + ( (int)tier + 1 ) + " : COMBAT ACADEMY";
        }
        else if ( tier == GameModeTier.Two )
        {
            return "TIER " + ( (int)tier + 1 ) + " : S-TECH ACADEMY";
        }
        else if ( tier == GameModeTier.Three )
        {
            return "TIER " + ( (int)tier + 1 ) + " : EQUIPMENT ACADEMY";
        }

        return string.Empty;
    }

    /// <summary>
    /// Only the required count differs per tier; the tier number is the enum value plus one, as in
    /// the header.
    /// </summary>
    private string GetRequiredAchievementsFromTier( GameModeTier tier )
    {
        if ( tier == GameModeTier.One )
        {
            return "Complete any " + tier1Required + " tier " + ((int)tier + 1) + " challenges to progress";
        }
        else if ( tier == GameModeTier.Two )
        {
            return "Complete any " + tier2Required + " tier " + ((int)tier + 1) + " challenges to progress";
        }
        else if ( tier == GameModeTier.Three )
        {
            return "Complete any " + tier3Required + " tier " + ((int)tier + 1) + " challenges to progress";
        }

        return string.Empty;
    }

    /// <summary>
    /// Always true outside the inner base. Inside, true if CompletedTier1 has reached its final
    /// tier or any of four damage or repair achievements has a positive progress value; otherwise
    /// false. Missing achievement data also returns false, which makes the caller choose
    /// postTutorial.
    /// </summary>
    private bool GetPlayedTier1( bool isInInnerBase, NetworkUserClientState NUCS )
    {
        if ( isInInnerBase )
        {
            float[] achievementProgress = CommanderStatsExtensions.GetAchievementProgress(NUCS.Character.commanderStats, WelreLia.Achievement.CompletedTier1);
            // Looked up by a literal UID, while the progress query above uses the enum value.
            AchievementData achievementData = GameItemDatabase.GetItem<AchievementData>(823132192);
            if (!achievementData)
            {
                Debug.LogError("Achievement data for CompletedTier1 was null");
                return false;
            }

            int tierForValue = achievementData.GetTierForValue(achievementProgress);
            // Same completion rule as in GetAchievementListFromTier: index equal to the tier
            // count.
            bool isAchievementComplete = tierForValue == achievementData.m_Tiers.Length;

            if (isAchievementComplete)
            {
                return true;
            }

            // Any single positive progress value counts as having played.
            achievementProgress = CommanderStatsExtensions.GetAchievementProgress(NUCS.Character.commanderStats, WelreLia.Achievement.PlasmaDamageToShields);
            if (achievementProgress != null)
            {
                for (int i = 0; i < achievementProgress.Length; i++)
                {
                    if ( achievementProgress[i] > 0 )
                    {
                        return true;
                    }
                }
            }

            achievementProgress = CommanderStatsExtensions.GetAchievementProgress(NUCS.Character.commanderStats, WelreLia.Achievement.PhysicalDamageToHealth);
            if (achievementProgress != null)
            {
                for (int i = 0; i < achievementProgress.Length; i++)
                {
                    if (achievementProgress[i] > 0)
                    {
                        return true;
                    }
                }
            }

            achievementProgress = CommanderStatsExtensions.GetAchievementProgress(NUCS.Character.commanderStats, WelreLia.Achievement.ElectricalDamageToHealthAndShields);
            if (achievementProgress != null)
            {
                for (int i = 0; i < achievementProgress.Length; i++)
                {
                    if (achievementProgress[i] > 0)
                    {
                        return true;
                    }
                }
            }

            achievementProgress = CommanderStatsExtensions.GetAchievementProgress(NUCS.Character.commanderStats, WelreLia.Achievement.RepairHealthAndShields);
            if (achievementProgress != null)
            {
                for (int i = 0; i < achievementProgress.Length; i++)
                {
                    if (achievementProgress[i] > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        return true;

    }

    /// <summary>
    /// Hides this scene by name through TUUIRoot; also called when no achievement list can be
    /// built.
    /// </summary>
    private void OnContinueClick()
    {
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UITierProgression", false));
    }

    private void OnEnable()
    {
        // The TierProgression input context is pushed on enable and popped on disable.
        InputManager.PushContext(InputToAction.Context.TierProgression);
    }

    private void OnDisable()
    {
        InputManager.PopContext(InputToAction.Context.TierProgression);
    }

	private void OnDestroy()
	{
        // Pops the same context as OnDisable.
        InputManager.PopContext(InputToAction.Context.TierProgression);
	}
}
