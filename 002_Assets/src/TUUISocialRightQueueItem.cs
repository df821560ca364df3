/*
 * Drives a matchmaking queue panel: it listens for matchmaking UI events through the
 * EventDispatcher, keeps their values in private fields and publishes them under TUUIDataStore
 * keys. The panel is in one of three asset states (mode selection, queuing, starting match
 * countdown), and SetAssetsActive is the only place that switches them and flips the matching
 * Active flags. Event handlers and button callbacks set m_ChangesMade, and Update pushes the
 * stored values to the data store once per change, while also ticking the countdown and refreshing
 * the four game mode selectors each frame. Start registers the handlers, caches the local user's
 * components (at once or when the network user becomes ready) and builds the placeholder values
 * used when fields are cleared.
 */
using Logging;
using System;
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class TUUISocialRightQueueItem : MonoBehaviour
{
    /// <summary>
    /// Count of selector slots, 0 to 3; SelectGameModeButton loops over this many, and the
    /// slot-to-ruleset pairs in InitJoinQueue and UpdateGameModeSelectors use the same four
    /// indices.
    /// </summary>
    private const int numGameModeSelectors = 4;

    /// <summary>
    /// Every open and close call in this class uses panel index 0.
    /// </summary>
    public TUUIPopupWindowsController winController;
    public GameObject AutobotProgressElement;
    public GameObject DecepticonProgressElement;
    public GameObject MapIconElement;
    /// <summary>
    /// Local X positions for the faction progress elements: SetGameMapMode puts a lone own-faction
    /// element at the middle, or Autobot at the left and Decepticon at the right when both are
    /// shown.
    /// </summary>
    public float ProgressMiddleX;
    public float ProgressLeftX;
    public float ProgressRightX;
    /// <summary>
    /// Threshold compared against m_FTimeInQueue by CheckRecruitFriend before the recruit-friend
    /// toast is dispatched.
    /// </summary>
    public float RecruitFriendQueueTime;
    /// <summary>
    /// Level shown in a locked selector's description, through the GameModeUnlockLevel localized
    /// string.
    /// </summary>
    public int gameModeUnlockLevel = 5;

    /// <summary>
    /// Latest queue strings; Update writes all of them to the data store whenever m_ChangesMade is
    /// set.
    /// </summary>
    private string m_MatchmakingProgressA;
    private string m_MatchmakingProgressD;
    private string m_AverageGameTime;
    private string m_TimeInQueue;
    /// <summary>
    /// Numeric wait time, copied from every progress event, unlike the string fields which skip
    /// empty values.
    /// </summary>
    private float m_FTimeInQueue;
    private string m_MapName;
    private string m_MapMode;
    private string m_GameModeTextID;
    private string m_ButtonLabelProgress;
    /// <summary>
    /// Starts as none, so the first SetAssetsActive call always applies its data store flags.
    /// </summary>
    private TUUISocialRightQueueItem.QueueItemAssets m_CurrentAssetState = TUUISocialRightQueueItem.QueueItemAssets.none;
    private GameModeTier m_GameModeTier;
    /// <summary>
    /// Dirty flag: set by handlers that change the stored values, cleared by Update after it writes
    /// them to the data store.
    /// </summary>
    private bool m_ChangesMade;
    /// <summary>
    /// True once the sidebar button and panel have been opened, so later init calls only open the
    /// panel; AbortMatchmakingButton clears it when it hides the button.
    /// </summary>
    private bool m_WindowActive;
    private Faction m_faction;

    /// <summary>
    /// Countdown state for starting_match_countdown; UpdateTimers decrements the timer only while
    /// the flag is set.
    /// </summary>
    private bool m_StartingMatchTimerActive;
    private float m_StartingMatchTimer;

    /// <summary>
    /// Placeholder strings built in Start; ClearQueueingElements copies them back, and
    /// QuickMatchRequestSent passes them to InitQueuing.
    /// </summary>
    private UIMatchmakingOpenEvent m_DefaultInitQueueAssets;

    /// <summary>
    /// Set at the end of Start; the availability handlers check it before invoking the static
    /// event.
    /// </summary>
    private bool m_Loaded;
    private NetworkUserClient m_LocalUser;
    private GroupingUserClient m_GroupingUser;
    private TUUIConnectorClient m_ConnectorClient;
    private UserMatchmakingComponentClient matchmakingComponent;
    private ClientChallengeComponent challengeComponent;
    /// <summary>
    /// m_RecruitFriendSent limits the recruit-friend toast to once per queue and is reset by
    /// InitQueuing; m_RecruitHidden records that the toast was dismissed or hidden by leaving the
    /// queue.
    /// </summary>
    private bool m_RecruitFriendSent;
    private bool m_RecruitHidden;
    private IGameModeRuleset m_CurrentRuleset;
    /// <summary>
    /// Selection used by StartQueueButton; None means no selector is marked, which also turns the
    /// queue button's data store flag off.
    /// </summary>
    private MatchmakingSettings.GameModeSelectionSets m_SelectedRuleset;

    public delegate void UIMatchmakingAvailbilityUpdate(bool value);

    /// <summary>
    /// Static, so every instance shares one invocation list; each Start adds AvailbilityLog, so
    /// Invoke has a handler once any Start has run.
    /// </summary>
    public static event TUUISocialRightQueueItem.UIMatchmakingAvailbilityUpdate UpdateUIMatchmakingAvailbility;

    private enum QueueItemAssets
    {
        queuing,
        join_queue,
        starting_match_countdown,
        none
    }

    private void Start()
    {
        // Each listener registered here has a matching removal in OnDestroy; adding a handler here
        // without one would leave it on the dispatcher after this object is gone.
        EventDispatcher.instance.AddEventListener<UIMatchmakingProgressEvent>(this, new EventDispatcher.EventDelegate<UIMatchmakingProgressEvent>(this.UpdateItems));
        EventDispatcher.instance.AddEventListener<UIMatchmakingProgressCloseEvent>(this, new EventDispatcher.EventDelegate<UIMatchmakingProgressCloseEvent>(this.CloseWindow));
        EventDispatcher.instance.AddEventListener<UIMatchmakingOpenEvent>(this, new EventDispatcher.EventDelegate<UIMatchmakingOpenEvent>(this.InitQueuing));
        EventDispatcher.instance.AddEventListener<UIMatchmakingJoinQueueEvent>(this, new EventDispatcher.EventDelegate<UIMatchmakingJoinQueueEvent>(this.InitJoinQueue));
        EventDispatcher.instance.AddEventListener<UIMatchmakingSetGameMapModeEvent>(this, new EventDispatcher.EventDelegate<UIMatchmakingSetGameMapModeEvent>(this.SetGameMapMode));
        EventDispatcher.instance.AddEventListener<UIMatchmakingSetHeaderTextEvent>(this, new EventDispatcher.EventDelegate<UIMatchmakingSetHeaderTextEvent>(this.SetHeaderText));
        EventDispatcher.instance.AddEventListener<UIMatchmakingStartingMatchEvent>(this, new EventDispatcher.EventDelegate<UIMatchmakingStartingMatchEvent>(this.InitStartingMatch));
        EventDispatcher.instance.AddEventListener<RecruitHidden>(this, new EventDispatcher.EventDelegate<RecruitHidden>(this.RecruitHidden));
        EventDispatcher.instance.AddEventListener<QuickMatchRequestSent>(this, new EventDispatcher.EventDelegate<QuickMatchRequestSent>(this.QuickMatchRequestSent));
        EventDispatcher.instance.AddEventListener<ClientEvent_PlayerUpdate>(this, new EventDispatcher.EventDelegate<ClientEvent_PlayerUpdate>(this.OnPlayerUpdate));
        TUUIToastPopUp.UIToastPopupStateChange += this.ToastPopupStateChange;
        // Default icon, with the map icon hidden, until a game mode text ID or SetGameMapMode
        // supplies one.
        TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.GameModeIcon", "Grounbridge_Icon_TDMGM");
        MapIconElement.SetActive(false);
        TUUIDataStore.instance.SetValue<string>("SocialRight.QueueButton.Tooltips.Title", TextManager.Text( TextID.MatchmakingChooseModeTitle ));
        TUUIDataStore.instance.SetValue<string>("SocialRight.QueueButton.Tooltips.Description", TextManager.Text(TextID.UIGameQueuingTooltipDescription));
        TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.StartingMatchAssets.PopupTitle", TextManager.Text(TextID.MatchmakingChooseModeTitle));

        // Dash placeholders shown while queue data is not yet known.
        m_DefaultInitQueueAssets = new UIMatchmakingOpenEvent()
        {
            avgWaitTime = "-:--:--",
            progressa = "-/-",
            progressd = "-/-",
            currentWaitTime = "-:--:--",
            buttonLabelProgress = " ",
        };

        m_ChangesMade = false;
        m_WindowActive = false;
        m_GameModeTier = GameModeTier.Invalid;

        // Caches components of the local network user; runs at once if the owner user already
        // exists, otherwise on NetworkUserSingleton's ready event. Until then matchmakingComponent
        // and the others stay null, which Update and GetAvgQueueTimeString check for.
        Action<NetworkUserClient> onUserReady = (a) => {
            m_LocalUser = a;
            m_ConnectorClient = m_LocalUser.GetComponent<TUUIConnectorClient>();
            m_GroupingUser = m_LocalUser.GetComponent<GroupingUserClient>();
            this.matchmakingComponent = m_LocalUser.GetComponent<UserMatchmakingComponentClient>();
            this.challengeComponent = m_LocalUser.GetComponent<ClientChallengeComponent>();
            // The faction read here may be UNKNOWN; SetGameMapMode reads it again in that case.
            this.m_faction = IGameUI.GetFactionClient(null);
        };
        m_LocalUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if ( m_LocalUser != null ) {
            onUserReady( m_LocalUser );
        }
        else {
            NetworkUserSingleton.OnNetworkUserReady += onUserReady;
        }

        // Ruleset of the game mode active at Start; CheckRecruitFriend uses it to suppress the
        // toast in FreeRoam.
        m_CurrentRuleset = GameModeManager.Get().GameModeRuleset;

        // Adds a handler so the static event has a target, then announces that the matchmaking UI
        // is available.
        UpdateUIMatchmakingAvailbility += AvailbilityLog;
        UpdateUIMatchmakingAvailbility.Invoke(true);

        m_Loaded = true;
    }

    /// <summary>
    /// Re-announces availability, but only after Start has finished.
    /// </summary>
    private void PlayerRespawned(Gameplay_ClientEvent a) {
        if (m_Loaded) {
            UpdateUIMatchmakingAvailbility.Invoke(true);
        }
    }

    /// <summary>
    /// A player update re-announces availability once Start has run.
    /// </summary>
    private void OnPlayerUpdate(ClientEvent_PlayerUpdate a) {
        if (m_Loaded) {
            UpdateUIMatchmakingAvailbility.Invoke(true);
        }
    }

    private void AvailbilityLog(bool a) { }

    /// <summary>
    /// Merges a partial progress update: a field equal to string.Empty keeps the stored value, any
    /// other value replaces it (null included, except for gameModeTextID, which must be non-null
    /// too) and marks the panel dirty. A tier of Invalid also means unchanged. The float wait time
    /// is always copied and does not set the dirty flag.
    /// </summary>
    public void UpdateItems(UIMatchmakingProgressEvent a)
    {
        if (a.progressa != string.Empty)
        {
            this.m_MatchmakingProgressA = a.progressa;
            this.m_ChangesMade = true;
        }
        if (a.progressd != string.Empty)
        {
            this.m_MatchmakingProgressD = a.progressd;
            this.m_ChangesMade = true;
        }
        if (a.buttonLabelProgress != string.Empty)
        {
            this.m_ButtonLabelProgress = a.buttonLabelProgress;
            this.m_ChangesMade = true;
        }
        if (a.gameMap != string.Empty)
        {
            this.m_MapName = a.gameMap;
            this.m_ChangesMade = true;
        }
        if (a.gameMode != string.Empty)
        {
            this.m_MapMode = a.gameMode;
            this.m_ChangesMade = true;
        }
        if (a.gameTier != GameModeTier.Invalid)
        {
            this.m_GameModeTier = a.gameTier;
            this.m_ChangesMade = true;
        }
        if (a.gameModeTextID != string.Empty && a.gameModeTextID != null)
        {
            this.m_GameModeTextID = a.gameModeTextID;
            this.m_ChangesMade = true;
        }
        if (a.avgWaitTime != string.Empty)
        {
            this.m_AverageGameTime = a.avgWaitTime;
            this.m_ChangesMade = true;
        }
        if (a.currentWaitTime != string.Empty)
        {
            this.m_TimeInQueue = a.currentWaitTime;
            this.m_ChangesMade = true;
        }
        m_FTimeInQueue = a.fCurrnetWaitTime;
    }

    /// <summary>
    /// Ticks the countdown by frame time only in the countdown state. Example: a timer of 3.4 with
    /// a 0.02 s frame becomes 3.38 and is shown as 3. Once it reaches zero or below the flag stops
    /// further ticks, after that frame's value has been written.
    /// </summary>
    private void UpdateTimers()
    {
        if (this.m_CurrentAssetState == TUUISocialRightQueueItem.QueueItemAssets.starting_match_countdown && this.m_StartingMatchTimerActive)
        {
            this.m_StartingMatchTimer -= Time.deltaTime;
            if (m_StartingMatchTimer <= 0f)
                m_StartingMatchTimerActive = false;
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.StartingMatchAssets.Timer", Mathf.Round(this.m_StartingMatchTimer).ToString());
        }
    }

    /// <summary>
    /// Maps a selector choice to the ruleset IDs sent with the request: four choices give a
    /// single-ID array, while AnyPvP and every other value, None included, give
    /// MatchmakingSettings.PvPRulesets.
    /// </summary>
    private WelreLia.GameModeRulesetId[] GetRulesetsFromSelection(MatchmakingSettings.GameModeSelectionSets a) {
        switch (a) {
            case MatchmakingSettings.GameModeSelectionSets.KOTH: return new[] { WelreLia.GameModeRulesetId.KOTH };
            case MatchmakingSettings.GameModeSelectionSets.TDM: return new[] { WelreLia.GameModeRulesetId.TDM };
            case MatchmakingSettings.GameModeSelectionSets.CTF: return new[] { WelreLia.GameModeRulesetId.CTF };
            case MatchmakingSettings.GameModeSelectionSets.EnergonQuest: return new[] { WelreLia.GameModeRulesetId.EnergonQuest };
            case MatchmakingSettings.GameModeSelectionSets.AnyPvP: return MatchmakingSettings.PvPRulesets;
        }
        return MatchmakingSettings.PvPRulesets;
    }

    /// <summary>
    /// Sends a quick match request only when a local user exists and
    /// VerifyPermissionsWithErrorMessage(true) passes. The bot name comes from the player's bot
    /// data when a PlayerControlClient is under the user, or from the hangar when it is open; with
    /// neither, nothing is sent and false is returned.
    /// </summary>
    private bool SendQuickMatchRequest(MatchmakingSettings.GameModeSelectionSets selection) {
        var rulesets = GetRulesetsFromSelection(selection);
        if (m_LocalUser && matchmakingComponent.VerifyPermissionsWithErrorMessage(true)) {
            TUUIConnectorClient connectorClient = this.m_LocalUser.GetComponent<TUUIConnectorClient>();

            PlayerControlClient localPlayerControlClient = m_LocalUser.GetComponentInChildren<PlayerControlClient>();
            if (localPlayerControlClient) {
                // In a match
                var botData = localPlayerControlClient.GetBotData();
                string botNumericName = botData.NumericName;
                var quickMatchData = new QuickMatchData {
                    BotBuildName = botNumericName,
                    VehicleMode = false,
                    GameModeRulesets = rulesets,
                    selectionSet = selection,
                    UseMatchmaking = true
                };
                // Both branches send the same data apart from where the bot name comes from;
                // VehicleMode is false and UseMatchmaking true in each.
                connectorClient.QuickMatchRequest(quickMatchData);
                return true;
            }
            else if (IGameUI.IsHangarOpen()) {
                // In hangar
                string botNumericName = HangarManagerClient.GetSafeBotNameForDeployment();
                var quickMatchData = new QuickMatchData {
                    BotBuildName = botNumericName,
                    VehicleMode = false,
                    GameModeRulesets = rulesets,
                    selectionSet = selection,
                    UseMatchmaking = true
                };
                connectorClient.QuickMatchRequest(quickMatchData);
                return true;
            }

        }
        return false;
    }


    /// <summary>
    /// Dispatches the recruit-friend toast once per queue when it is not yet sent, a ruleset is
    /// known and is not FreeRoam, and time in queue exceeds RecruitFriendQueueTime. Example: with a
    /// threshold of 60, a wait of 61 shows it and later updates do not.
    /// </summary>
    private void CheckRecruitFriend() {
        if (!m_RecruitFriendSent && m_CurrentRuleset != null && m_CurrentRuleset.rulesetId != WelreLia.GameModeRulesetId.FreeRoam && m_FTimeInQueue > RecruitFriendQueueTime) {
            EventDispatcher.instance.DispatchEvent(new TUUIShowToastPopupData { toastType = TUUIToastPopUp.ToastType.RecruitFriend }, true);
            m_RecruitFriendSent = true;
            m_RecruitHidden = false;
        }
    }

    /// <summary>
    /// When the toast state becomes none and the recruit toast was sent and not dismissed, it is
    /// requested again; any state other than RecruitFriend dispatches a hide for the recruit toast.
    /// </summary>
    private void ToastPopupStateChange(TUUIToastPopUp.ToastType type) {
        if (type == TUUIToastPopUp.ToastType.none && !m_RecruitHidden && m_RecruitFriendSent) {
            EventDispatcher.instance.DispatchEvent(new TUUIShowToastPopupData { toastType = TUUIToastPopUp.ToastType.RecruitFriend }, true);
            m_RecruitFriendSent = true;
            m_RecruitHidden = false;
        }
        if (type != TUUIToastPopUp.ToastType.RecruitFriend) {
            EventDispatcher.instance.DispatchEvent(new HideToastEvent { toastType = TUUIToastPopUp.ToastType.RecruitFriend }, true);
        }
    }

    /// <summary>
    /// Marks the recruit toast as dismissed so ToastPopupStateChange does not request it again.
    /// </summary>
    private void RecruitHidden(RecruitHidden a) {
        m_RecruitHidden = true;
    }

    /// <summary>
    /// Runs each frame: drops the player out of the queuing view when matchmaking permissions fail,
    /// ticks the countdown, refreshes selector descriptions and writes dirty values to the data
    /// store.
    /// </summary>
    public void Update()
    {
        // Group members that are not the leader skip this check and keep the queuing view.
        if (this.m_CurrentAssetState == TUUISocialRightQueueItem.QueueItemAssets.queuing && !IsGroupMember())
        {
            if (matchmakingComponent != null && !matchmakingComponent.VerifyPermissionsWithErrorMessage(false))
            {
                this.SetAssetsActive(TUUISocialRightQueueItem.QueueItemAssets.join_queue);
            }
        }

        UpdateTimers();
        // Unforced refresh: only the average queue time descriptions of unlocked selectors are
        // rewritten each frame.
        UpdateGameModeSelectors(false);

        if (this.m_ChangesMade)
        {
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.MatchmakingProgressA", this.m_MatchmakingProgressA);
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.MatchmakingProgressD", this.m_MatchmakingProgressD);
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.AverageGameTime", this.m_AverageGameTime);
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.TimeInQueue", this.m_TimeInQueue);
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.MapName", this.m_MapName);
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.ButtonLabelProgress", this.m_ButtonLabelProgress);
            // The icon follows the text ID only when one is set; SetGameMapMode clears the ID so
            // its own icon is kept. IDs without a case fall back to the TDM icon.
            if (this.m_GameModeTextID != string.Empty && this.m_GameModeTextID != null)
            {
                TextID textID;
                string mapIcon;
                TextLookup.Lookup(this.m_GameModeTextID, out textID);
                switch (textID)
                {
                    case TextID.GameModeTDM:
                        mapIcon = "Grounbridge_Icon_TDMGM";
                        break;
                    case TextID.GameModeKOTH:
                        mapIcon = "Grounbridge_Icon_KOTHGM";
                        break;
                    case TextID.GameModeCTF:
                        mapIcon = "Grounbridge_Icon_CTFGM";
                        break;
                    case TextID.GameModeDefense:
                        mapIcon = "Grounbridge_Icon_DefenceGM";
                        break;
                    case TextID.GameModeEnergonQuest:
                        mapIcon = "Grounbridge_Icon_EQuestGM";
                        break;
                    default:
                        mapIcon = "Grounbridge_Icon_TDMGM";
                        break;
                }
                TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.GameModeIcon", mapIcon);
                MapIconElement.SetActive(true);
            }
            string modeName = this.m_MapMode;
            // Only tiers One and Two add a suffix; a mode name X with tier Two is stored as "X
            // (Tier 2)", and any other tier leaves the name as it is.
            switch (this.m_GameModeTier)
            {
                case GameModeTier.One:
                    modeName += " (Tier 1)";
                    break;
                case GameModeTier.Two:
                    modeName += " (Tier 2)";
                    break;
            }
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.GameMode", modeName);
            this.m_ChangesMade = false;
        }

    }

    /// <summary>
    /// Enters the queuing view from an open event: copies wait times and progress, then switches
    /// state before SetHeaderText, because SetHeaderText writes the queuing header only when the
    /// state is already queuing.
    /// </summary>
    public void InitQueuing(UIMatchmakingOpenEvent a)
    {
        this.m_MatchmakingProgressA = a.progressa;
        this.m_MatchmakingProgressD = a.progressd;
        this.m_AverageGameTime = a.avgWaitTime;
        this.m_TimeInQueue = a.currentWaitTime;
        this.m_FTimeInQueue = a.fCurrnetWaitTime;
        this.m_ChangesMade = true;

        MapIconElement.SetActive(false);

        this.SetAssetsActive(TUUISocialRightQueueItem.QueueItemAssets.queuing);

        this.SetHeaderText(new UIMatchmakingSetHeaderTextEvent
        {
            headerTextID = TextID.MatchmakingHeaderLookingForMatch,
            titleTextID = a.titleTextID
        });


        // The sidebar button and panel are opened once; later calls only reopen the panel further
        // down.
        if (!this.m_WindowActive)
        {
            this.winController.OpenCloseButtonAndPanel(0, true, false);
            this.m_WindowActive = true;
        }
        RegistrySingleton<SocialRightSaveState>.instance.openTab = SocialRightSaveState.OpenTab.Queue;

        // Resets the once-per-queue recruit toast guard for the new queue.
        m_RecruitFriendSent = false;

        winController.OpenClosePanel(0, true);
    }

    /// <summary>
    /// Shows the mode selection view unless it or the queuing view is already active, so a join
    /// event while queuing does not reset the selectors. Switching state runs a forced selector
    /// refresh that marks slot 0 selected; the InitGameModeSelector calls then write each slot's
    /// title, ruleset number and tooltip.
    /// </summary>
    public void InitJoinQueue(UIMatchmakingJoinQueueEvent a)
    {
        if (m_CurrentAssetState != TUUISocialRightQueueItem.QueueItemAssets.join_queue && m_CurrentAssetState != TUUISocialRightQueueItem.QueueItemAssets.queuing)
        {
            this.SetAssetsActive(TUUISocialRightQueueItem.QueueItemAssets.join_queue);
            if (!this.m_WindowActive)
            {
                this.winController.OpenCloseButtonAndPanel(0, true, false);
                this.m_WindowActive = true;
            }
            RegistrySingleton<SocialRightSaveState>.instance.openTab = SocialRightSaveState.OpenTab.Queue;

            TUUIDataStore.instance.SetValue<bool>("SocialRight.JoinQueue.QueueButton", true);
            m_SelectedRuleset = MatchmakingSettings.GameModeSelectionSets.AnyPvP;
            // Slot order here must match UpdateGameModeSelectors, since the per-frame refresh
            // rewrites descriptions by index.
            InitGameModeSelector(0, MatchmakingSettings.GameModeSelectionSets.AnyPvP, TextID.GameModeFirstAvailable, TextID.GameModePvPLabel, TextID.GameModeAllExceptPVEExplain, "Grounbridge_Icon_Random");
            InitGameModeSelector(1, MatchmakingSettings.GameModeSelectionSets.TDM, TextID.GameModeTDM, TextID.GameModePvPLabel, TextID.GameModeTDMExplain, "Grounbridge_Icon_TDMGM");
            InitGameModeSelector(2, MatchmakingSettings.GameModeSelectionSets.KOTH, TextID.GameModeKOTH, TextID.GameModePvPLabel, TextID.GameModeKOTHExplain, "Grounbridge_Icon_KOTHGM");
            InitGameModeSelector(3, MatchmakingSettings.GameModeSelectionSets.EnergonQuest, TextID.GameModeEnergonQuest, TextID.GameModePvELabel, TextID.GameModeCrisisExplain, "Grounbridge_Icon_EQuestGM");
        }
    }

    /// <summary>
    /// Writes a slot's fixed data under SocialQueue.GameMode.Selector plus the index: an upper-case
    /// title in the form "MODE (CATEGORY)", the ruleset as an int that SelectGameModeButton reads
    /// back, and the tooltip, then runs a forced update for icon and state.
    /// </summary>
    private void InitGameModeSelector(int index, MatchmakingSettings.GameModeSelectionSets ruleset, TextID mode, TextID category, TextID expl, string icon) {
        var prefix = "SocialQueue.GameMode.Selector" + index;
        TUUIDataStore.instance.SetValue<string>(prefix + ".Title", TextManager.Text(mode).ToUpper() + " (" + TextManager.Text(category).ToUpper() + ")");
        TUUIDataStore.instance.SetValue<int>(prefix + ".GameMode", (int)ruleset);
        TUUIDataStore.instance.SetValue<string>(prefix + ".Tooltip", TextManager.Text(expl));
        UpdateGameModeSelector(index, ruleset, icon, true);
    }

    /// <summary>
    /// A forced update also clears every selection and then marks slot 0 (AnyPvP) selected with the
    /// queue button enabled, making any PvP mode the default choice.
    /// </summary>
    private void UpdateGameModeSelectors(bool forceCompleteUpdate) {
        UpdateGameModeSelector(0, MatchmakingSettings.GameModeSelectionSets.AnyPvP, "Grounbridge_Icon_Random", forceCompleteUpdate);
        UpdateGameModeSelector(1, MatchmakingSettings.GameModeSelectionSets.TDM, "Grounbridge_Icon_TDMGM", forceCompleteUpdate);
        UpdateGameModeSelector(2, MatchmakingSettings.GameModeSelectionSets.KOTH, "Grounbridge_Icon_KOTHGM", forceCompleteUpdate);
        UpdateGameModeSelector(3, MatchmakingSettings.GameModeSelectionSets.EnergonQuest, "Grounbridge_Icon_EQuestGM", forceCompleteUpdate);
        if (forceCompleteUpdate) {
            SelectGameModeButton(null);
            m_SelectedRuleset = MatchmakingSettings.GameModeSelectionSets.AnyPvP;
            TUUIDataStore.instance.SetValue<bool>("SocialQueue.GameMode.Selector0.Selected", true);
            TUUIDataStore.instance.SetValue<bool>("SocialRight.JoinQueue.QueueButton", true);
        }
    }

    /// <summary>
    /// Decides a slot's display from two flags: notAvail (concurrency state 0) clears locked,
    /// AnyPvP is never unavailable and KOTH is never locked. As IsGameModeLocked returns false and
    /// GetConcurrencyState returns 1, both flags end false for every slot.
    /// </summary>
    private void UpdateGameModeSelector(int index, MatchmakingSettings.GameModeSelectionSets ruleset, string icon, bool forceCompleteUpdate) {
        var prefix = "SocialQueue.GameMode.Selector" + index;
        bool locked = IsGameModeLocked();
        bool notAvail = GetConcurrencyState(ruleset) == 0;
        if (notAvail) {
            locked = false;
        }
        if (ruleset == MatchmakingSettings.GameModeSelectionSets.AnyPvP) {
            notAvail = false;
        }
        else if (ruleset == MatchmakingSettings.GameModeSelectionSets.KOTH) {
            locked = false;
        }
        // Forced: writes icon, title button, description, disabled and button flags. Locked slots
        // show the lock icon and unlock-level text; unlocked ones show the unavailable text or the
        // average queue time, with Disabled equal to notAvail and Button its opposite.
        if (forceCompleteUpdate) {
            if (locked) {
                TUUIDataStore.instance.SetValue<string>(prefix + ".Icon", "Grounbridge_Icon_Locked");
                TUUIDataStore.instance.SetValue<bool>(prefix + ".TitleBtn", false);
                TUUIDataStore.instance.SetValue<string>(prefix + ".Description", LocalizedString.New(TextID.GameModeUnlockLevel, gameModeUnlockLevel).GetLocalizedText());
                TUUIDataStore.instance.SetValue<bool>(prefix + ".Disabled", false);
                TUUIDataStore.instance.SetValue<bool>(prefix + ".Button", false);
            }
            else {
                TUUIDataStore.instance.SetValue<string>(prefix + ".Icon", icon);
                TUUIDataStore.instance.SetValue<bool>(prefix + ".TitleBtn", true);
                if (notAvail) {
                    TUUIDataStore.instance.SetValue<string>(prefix + ".Description", TextManager.Text(TextID.GameModeUnavailable).ToUpper());
                }
                else {
                    TUUIDataStore.instance.SetValue<string>(prefix + ".Description", GetAvgQueueTimeString(ruleset));
                }
                TUUIDataStore.instance.SetValue<bool>(prefix + ".Disabled", notAvail);
                TUUIDataStore.instance.SetValue<bool>(prefix + ".Button", !notAvail);
            }
        }
        else {
            // Unforced: only the queue time text, and only for unlocked slots, so a locked slot
            // keeps its unlock-level text.
            if (!locked) {
                TUUIDataStore.instance.SetValue<string>(prefix + ".Description", GetAvgQueueTimeString(ruleset));
            }
        }
    }

    private bool IsGameModeLocked() {
        return false;
    }

    private int GetConcurrencyState(MatchmakingSettings.GameModeSelectionSets ruleset) {
        return 1;
    }

    /// <summary>
    /// Formats a slot's average queue time from the matchmaking component's per-ruleset queue times
    /// for this player's faction; with no component yet it returns a zero time. For AnyPvP it takes
    /// the smallest time over enum values other than those numbered 0 or 1 and CTF, then subtracts
    /// 5: times 40 and 65 give 35 seconds. If the minimum is still int.MaxValue,
    /// WaitingTimes.AVG_WAITTIME_MIN is used instead.
    /// </summary>
    private string GetAvgQueueTimeString(MatchmakingSettings.GameModeSelectionSets ruleset) {
        if (matchmakingComponent == null) {
            return "0:00:00";
        }
        int secs = int.MaxValue;
        if (ruleset == MatchmakingSettings.GameModeSelectionSets.AnyPvP) {
            foreach (MatchmakingSettings.GameModeSelectionSets pvpRuleset in Enum.GetValues(typeof(MatchmakingSettings.GameModeSelectionSets))) {
                if ((int)pvpRuleset <= 1 || pvpRuleset == MatchmakingSettings.GameModeSelectionSets.CTF) {
                    continue;
                }
                FactionCounts queueTimes = matchmakingComponent.ConcurrencyState.GetQueueTimes(pvpRuleset);
                int time = queueTimes.Get(m_faction);
                if (time < secs) {
                    secs = time;
                }
            }
            if (secs == int.MaxValue) {
                secs = WaitingTimes.AVG_WAITTIME_MIN;
            }
            else {
                secs -= 5;
            }
        }
        else {
            FactionCounts queueTimes = matchmakingComponent.ConcurrencyState.GetQueueTimes(ruleset);
            secs = queueTimes.Get(m_faction);
        }
        // The seconds become a TimeSpan for MatchmakingPanel.GetStringFormat, prefixed by the
        // localized average queue time label.
        string tStr = MatchmakingPanel.GetStringFormat(new TimeSpan(0, 0, secs));
        return TextManager.Text(TextID.MatchmakingAverageQueueTimeLabel) + " " + tStr;
    }

    /// <summary>
    /// Marks the clicked slot selected and all others not, by testing whether the slot's key prefix
    /// contains the button's name; a button named Selector2 matches SocialQueue.GameMode.Selector2,
    /// and that slot's stored ruleset number becomes m_SelectedRuleset. If a name matches several
    /// prefixes, each is marked and the last sets the ruleset. A null button clears all, leaving
    /// None and the queue button off.
    /// </summary>
    public void SelectGameModeButton(GameObject button) {
        m_SelectedRuleset = MatchmakingSettings.GameModeSelectionSets.None;
        for (int i=0; i<numGameModeSelectors; i++) {
            var prefix = "SocialQueue.GameMode.Selector" + i;
            bool isButton = button != null && prefix.Contains(button.name);
            if (isButton) {
                m_SelectedRuleset = (MatchmakingSettings.GameModeSelectionSets)TUUIDataStore.instance.GetValue<int>(prefix + ".GameMode");
            }
            TUUIDataStore.instance.SetValue<bool>(prefix + ".Selected", isButton);
        }
        TUUIDataStore.instance.SetValue<bool>("SocialRight.JoinQueue.QueueButton", m_SelectedRuleset != MatchmakingSettings.GameModeSelectionSets.None);
    }

    /// <summary>
    /// Enters the countdown view: loads the timer and map data, switches state first so
    /// SetHeaderText writes the countdown header, then stores whether the abort button shows and
    /// opens the panel as InitQueuing does.
    /// </summary>
    public void InitStartingMatch(UIMatchmakingStartingMatchEvent a)
    {
        this.m_StartingMatchTimer = a.timeUntilMatchStart;
        this.m_StartingMatchTimerActive = true;
        this.m_MapMode = a.gameMode;
        this.m_MapName = a.gameMap;
        this.m_GameModeTextID = a.gameModeTextID;

        this.m_ChangesMade = true;

        this.SetAssetsActive(TUUISocialRightQueueItem.QueueItemAssets.starting_match_countdown);

        this.SetHeaderText(new UIMatchmakingSetHeaderTextEvent
        {
            headerTextID = a.headerTextID,
            titleTextID = a.titleTextID,
            challengeMode = a.challengeMode
        });

        TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.StartingMatchAssets.ShowAbort", a.showAbortButton);

        if (!this.m_WindowActive)
        {
            this.winController.OpenCloseButtonAndPanel(0, true, false);
            this.m_WindowActive = true;
        }
        RegistrySingleton<SocialRightSaveState>.instance.openTab = SocialRightSaveState.OpenTab.Queue;

        winController.OpenClosePanel(0, true);
    }

    /// <summary>
    /// Resets queue fields to the Start placeholders or single spaces and clears the text ID, so
    /// Update writes these values without changing the icon; the map icon is hidden. Callers switch
    /// the view state afterwards.
    /// </summary>
    private void ClearQueueingElements()
    {
        this.m_MatchmakingProgressA = this.m_DefaultInitQueueAssets.progressa;
        this.m_MatchmakingProgressD = this.m_DefaultInitQueueAssets.progressd;
        this.m_AverageGameTime = this.m_DefaultInitQueueAssets.avgWaitTime;
        this.m_TimeInQueue = this.m_DefaultInitQueueAssets.currentWaitTime;
        this.m_ButtonLabelProgress = " ";
        this.m_MapName = " ";
        this.m_MapMode = " ";
        this.m_ChangesMade = true;
        this.m_GameModeTextID = null;

        MapIconElement.SetActive(false);
    }

    /// <summary>
    /// Switches the view state; calling it with the current state does nothing. Each state turns
    /// exactly one of the three Active flags on. Entering join_queue also resets the popup title
    /// and forces a selector refresh, which selects slot 0.
    /// </summary>
    private void SetAssetsActive(TUUISocialRightQueueItem.QueueItemAssets a)
    {
        if (a != this.m_CurrentAssetState)
        {
            this.m_CurrentAssetState = a;

            switch (this.m_CurrentAssetState)
            {
                case TUUISocialRightQueueItem.QueueItemAssets.queuing:
                    TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.QueuingAssets.Active", true);
                    TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.JoinQueueAssets.Active", false);
                    TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.StartingMatchAssets.Active", false);
                    break;
                case TUUISocialRightQueueItem.QueueItemAssets.join_queue:
                    TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.QueuingAssets.Active", false);
                    TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.JoinQueueAssets.Active", true);
                    TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.StartingMatchAssets.Active", false);
                    TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.StartingMatchAssets.PopupTitle", TextManager.Text(TextID.MatchmakingChooseModeTitle));
                    UpdateGameModeSelectors(true);
                    break;
                case TUUISocialRightQueueItem.QueueItemAssets.starting_match_countdown:
                    TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.QueuingAssets.Active", false);
                    TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.JoinQueueAssets.Active", false);
                    TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.StartingMatchAssets.Active", true);
                    break;
            }
        }
    }

    /// <summary>
    /// The header key depends on the state at call time: queuing and countdown each have their own,
    /// and other states get no header. The popup title is written in every state.
    /// </summary>
    private void SetHeaderText(UIMatchmakingSetHeaderTextEvent a)
    {
        if (this.m_CurrentAssetState == TUUISocialRightQueueItem.QueueItemAssets.queuing)
        {
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.QueuingAssets.Header", TextManager.Text(a.headerTextID));
        }
        else if (this.m_CurrentAssetState == TUUISocialRightQueueItem.QueueItemAssets.starting_match_countdown)
        {
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.StartingMatchAssets.Header", TextManager.Text(a.headerTextID));
        }
        TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.StartingMatchAssets.PopupTitle", TextManager.Text(a.titleTextID));

        // challengeComponent is read only when challengeMode is true, because of short-circuit
        // evaluation.
        var showModeType = !a.challengeMode || challengeComponent.ShowGameModeInfoText;
        TUUIDataStore.instance.SetValue<bool>("SocialRightQueueItem.StartingMatchAssets.ShowModeType", showModeType);
    }

    /// <summary>
    /// Sets map, mode, tier and icon directly and clears the text ID so Update keeps this icon. The
    /// faction is read again if it is still UNKNOWN.
    /// </summary>
    private void SetGameMapMode(UIMatchmakingSetGameMapModeEvent a)
    {
        this.m_GameModeTextID = null;
        TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.GameModeIcon", a.icon);
        MapIconElement.SetActive(true);
        this.m_MapName = a.map;
        this.m_MapMode = a.mode;
        this.m_GameModeTier = a.tier;

        if (this.m_faction == Faction.UNKNOWN) {
            this.m_faction = IGameUI.GetFactionClient(null);
        }
        // With onlyShowOwnFactionProgress, an Autobot player gets the Autobot element centred and
        // the Decepticon one hidden; any other faction, UNKNOWN included, gets the reverse.
        // Otherwise both are shown at the left and right positions.
        if (a.onlyShowOwnFactionProgress) {
            if (this.m_faction == Faction.AUTOBOT) {
                this.AutobotProgressElement.transform.localPosition = new Vector3(ProgressMiddleX, AutobotProgressElement.transform.localPosition.y, AutobotProgressElement.transform.localPosition.z);
                this.DecepticonProgressElement.SetActive(false);
            }
            else {
                this.DecepticonProgressElement.transform.localPosition = new Vector3(ProgressMiddleX, DecepticonProgressElement.transform.localPosition.y, DecepticonProgressElement.transform.localPosition.z);
                this.AutobotProgressElement.SetActive(false);
            }
        }
        else {
            AutobotProgressElement.SetActive(true);
            DecepticonProgressElement.SetActive(true);
            this.AutobotProgressElement.transform.localPosition = new Vector3(ProgressLeftX, AutobotProgressElement.transform.localPosition.y, AutobotProgressElement.transform.localPosition.z);
            this.DecepticonProgressElement.transform.localPosition = new Vector3(ProgressRightX, DecepticonProgressElement.transform.localPosition.y, DecepticonProgressElement.transform.localPosition.z);
        }
        this.m_ChangesMade = true;
    }

    /// <summary>
    /// Acts only while the queue tab is open and the view is queuing: hides the panel, clears
    /// fields and returns to mode selection.
    /// </summary>
    public void CloseWindow(UIMatchmakingProgressCloseEvent a)
    {
        if (RegistrySingleton<SocialRightSaveState>.instance.openTab == SocialRightSaveState.OpenTab.Queue && m_CurrentAssetState == TUUISocialRightQueueItem.QueueItemAssets.queuing)
        {
            this.winController.OpenClosePanel(0, false);
            this.ClearQueueingElements();
            this.SetAssetsActive(TUUISocialRightQueueItem.QueueItemAssets.join_queue);
            RegistrySingleton<SocialRightSaveState>.instance.openTab = SocialRightSaveState.OpenTab.None;
        }
    }

    /// <summary>
    /// Asks the matchmaking component to abort; the panel resets only if that returns true and the
    /// player is not a non-leader group member. The recruit toast is hidden and marked dismissed in
    /// either case.
    /// </summary>
    public void LeaveQueueButton()
    {
        if (m_LocalUser.GetComponent<UserMatchmakingComponentClient>().AbortQueuing() && !IsGroupMember())
        {
            this.winController.OpenClosePanel(0, false);
            this.ClearQueueingElements();
            this.SetAssetsActive(TUUISocialRightQueueItem.QueueItemAssets.join_queue);
            RegistrySingleton<SocialRightSaveState>.instance.openTab = SocialRightSaveState.OpenTab.None;
        }
        EventDispatcher.instance.DispatchEvent(new HideToastEvent { toastType = TUUIToastPopUp.ToastType.RecruitFriend }, true);
        m_RecruitHidden = true;
    }

    /// <summary>
    /// Non-leader group members get a notification and no request. A missing selection is logged
    /// but the request is still sent, and GetRulesetsFromSelection turns None into the PvP ruleset
    /// set. Fields are cleared before the request is sent.
    /// </summary>
    public void StartQueueButton()
    {
        if (IsGroupMember()) {
            IGameUI.SecondaryNotification(TextID.UIGameGroupingBattleMap, true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
            return;
        }
        if (m_SelectedRuleset == MatchmakingSettings.GameModeSelectionSets.None) {
            Logging.Logger.ErrorFormat(UILog.HUD, "No ruleset selected");
        }
        EventDispatcher.instance.DispatchEvent(new TUUIConnectingPopupData(), true);
        ClearQueueingElements();
        SendQuickMatchRequest(m_SelectedRuleset);
    }

    /// <summary>
    /// True only for a group member who is not its leader; the grouping user is fetched again if
    /// the cached one is null, and with none it returns false.
    /// </summary>
    private bool IsGroupMember() {
        if (m_GroupingUser == null) {
            m_GroupingUser = IGameUI.GetGroupingUser();
        }
        if (m_GroupingUser == null) {
            return false;
        }
        return m_GroupingUser.InGroup && !m_GroupingUser.IsLeader;
    }

    /// <summary>
    /// Closes the panel and clears the open tab without changing the view state.
    /// </summary>
    public void JoinQueueNoButton()
    {
        this.winController.OpenClosePanel(0, false);
        RegistrySingleton<SocialRightSaveState>.instance.openTab = SocialRightSaveState.OpenTab.None;
    }

    /// <summary>
    /// Refreshes selector data when the panel opens in the selection view, which also resets the
    /// selection to slot 0.
    /// </summary>
    public void OnPanelOpen()
    {
        if (m_CurrentAssetState == TUUISocialRightQueueItem.QueueItemAssets.join_queue)
            UpdateGameModeSelectors(true);
    }

    /// <summary>
    /// When a quick match request goes out, players other than non-leader group members switch to
    /// the queuing view with the placeholder values.
    /// </summary>
    private void QuickMatchRequestSent( QuickMatchRequestSent a ) {
        if ( IsGroupMember() ) {
            return;
        }
        InitQueuing( m_DefaultInitQueueAssets );
        m_ChangesMade = true;
        SetAssetsActive( TUUISocialRightQueueItem.QueueItemAssets.queuing );
    }

    /// <summary>
    /// Fetches the connector if it is not cached, sends the go-now request and returns the panel to
    /// mode selection with cleared fields.
    /// </summary>
    public void GoNowMatchmakingButton()
    {
        if (this.m_ConnectorClient == null && this.m_LocalUser != null)
        {
            this.m_ConnectorClient = this.m_LocalUser.GetComponent<TUUIConnectorClient>();
        }
        if (this.m_LocalUser != null && this.m_ConnectorClient != null)
        {
            this.m_ConnectorClient.GoNowMatchmakingRequest();
            this.winController.OpenClosePanel(0, false);
            this.ClearQueueingElements();
            this.SetAssetsActive(TUUISocialRightQueueItem.QueueItemAssets.join_queue);
            RegistrySingleton<SocialRightSaveState>.instance.openTab = SocialRightSaveState.OpenTab.None;
        }
    }

    /// <summary>
    /// Sends the abort request and resets to mode selection. When the current game mode is the
    /// entry point mode, the sidebar button is also hidden and m_WindowActive cleared, so the next
    /// init opens the button again.
    /// </summary>
    public void AbortMatchmakingButton()
    {
        if (this.m_ConnectorClient == null && this.m_LocalUser != null)
        {
            this.m_ConnectorClient = this.m_LocalUser.GetComponent<TUUIConnectorClient>();
        }
        if (this.m_LocalUser != null && this.m_ConnectorClient != null)
        {
            this.m_ConnectorClient.AbortMatchmakingRequest();

            IGameMode gameMode = GameModeManager.Get().GameMode;
            if (gameMode.GameModeId == RegistrySingleton<GameModeProvider>.instance.GetEntryPointGameMode().GameModeId)
            {
                this.winController.OpenCloseButtonAndPanel(0, false, false);
                this.m_WindowActive = false;
            }
            this.winController.OpenClosePanel(0, false);
            this.ClearQueueingElements();
            this.SetAssetsActive(TUUISocialRightQueueItem.QueueItemAssets.join_queue);
            RegistrySingleton<SocialRightSaveState>.instance.openTab = SocialRightSaveState.OpenTab.None;
        }
    }

    /// <summary>
    /// Removes each dispatcher listener added in Start and the toast subscription, then reports
    /// matchmaking as unavailable.
    /// </summary>
    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<UIMatchmakingProgressEvent>(new EventDispatcher.EventDelegate<UIMatchmakingProgressEvent>(this.UpdateItems));
        EventDispatcher.instance.RemoveEventListener<UIMatchmakingProgressCloseEvent>(new EventDispatcher.EventDelegate<UIMatchmakingProgressCloseEvent>(this.CloseWindow));
        EventDispatcher.instance.RemoveEventListener<UIMatchmakingOpenEvent>(new EventDispatcher.EventDelegate<UIMatchmakingOpenEvent>(this.InitQueuing));
        EventDispatcher.instance.RemoveEventListener<UIMatchmakingSetGameMapModeEvent>(new EventDispatcher.EventDelegate<UIMatchmakingSetGameMapModeEvent>(this.SetGameMapMode));
        EventDispatcher.instance.RemoveEventListener<UIMatchmakingSetHeaderTextEvent>(new EventDispatcher.EventDelegate<UIMatchmakingSetHeaderTextEvent>(this.SetHeaderText));
        EventDispatcher.instance.RemoveEventListener<UIMatchmakingStartingMatchEvent>(new EventDispatcher.EventDelegate<UIMatchmakingStartingMatchEvent>(this.InitStartingMatch));
        EventDispatcher.instance.RemoveEventListener<RecruitHidden>(new EventDispatcher.EventDelegate<RecruitHidden>(this.RecruitHidden));
        EventDispatcher.instance.RemoveEventListener<UIMatchmakingJoinQueueEvent>(new EventDispatcher.EventDelegate<UIMatchmakingJoinQueueEvent>(this.InitJoinQueue));
        EventDispatcher.instance.RemoveEventListener<QuickMatchRequestSent>(new EventDispatcher.EventDelegate<QuickMatchRequestSent>(this.QuickMatchRequestSent));
        EventDispatcher.instance.RemoveEventListener<ClientEvent_PlayerUpdate>(new EventDispatcher.EventDelegate<ClientEvent_PlayerUpdate>(this.OnPlayerUpdate));
        TUUIToastPopUp.UIToastPopupStateChange -= this.ToastPopupStateChange;
        UpdateUIMatchmakingAvailbility.Invoke(false);
    }

    /// <summary>
    /// Reports unavailability whenever the component is disabled; Unity also calls this before
    /// OnDestroy when the object is destroyed, so destruction reports false twice.
    /// </summary>
    private void OnDisable() {
        UpdateUIMatchmakingAvailbility.Invoke(false);
    }

}
