using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

[Serializable]
public class GameModeImpl : ScriptableObject, IGameMode
{
    #region Properties
    public WelreLia.GameModeId GameModeId
    {
        get { return _gameModeId; }
        set { _gameModeId = value; }
    }

    /// <summary>
    /// Computed on each read from the string hash of the current name, so it changes whenever the
    /// name does, for example after a modification's Apply appends "_" and its suffix. If the name
    /// getter returns null (off the main thread before any name was cached), this throws
    /// NullReferenceException.
    /// </summary>
    public int Id
    {
        get { return name.GetHashCode(); }
    }

    [SerializeField]
    [Consts.AssignableTo(typeof(WelreLia.GameModeId))]
    private WelreLia.GameModeId _gameModeId;

    /// <summary>
    /// Hides UnityEngine.Object.name. On the thread recorded in OnEnable it re-reads base.name and
    /// refreshes the cache; on any other thread it returns the last cached value. A rename made
    /// through base.name directly is therefore seen off-thread only after the next main-thread
    /// read. The setter writes base.name and the cache together.
    /// </summary>
    public string name
    {
        get
        {
            // getting the name of a game mode is a bit tricky because it will be needed across 
            // multiple game threads. Unity does not allow calling any of its API functions outside
            // of the main thread and not all game modes are instantiated at runtime (see 
            // Datacenter/GameModes/Proxy.cs), so this will be the safest way of doing it
            if (Thread.CurrentThread == mainThread)
            {
                threadSafeName = base.name;
            }

            return threadSafeName;
        }
        set
        {
            base.name = threadSafeName = value;
        }
    }
    /// <summary>
    /// Neither field is serialized; OnEnable fills both after each load, and before that mainThread
    /// is null, so every thread gets the cached value.
    /// </summary>
    [NonSerialized]
    private string threadSafeName = null;
    [NonSerialized]
    private System.Threading.Thread mainThread;

    /// In the rare cases when there is a need to know the base name of a game mode on non-main thread
    /// this field must be used (e.g. in the TextID.GameModePath)

    public string BaseName
    {
        // Caches the name on the first read and never refreshes it. If it is first read before a
        // modification's Apply, it keeps the unsuffixed name, e.g. "Mode" rather than
        // "Mode_Challenge"; if first read after Apply, it keeps the suffixed one. The setter
        // overrides the cache directly.
        get
        {
            if (baseName == null) baseName = name;
            return baseName;
        }

        set { baseName = value; }
    }
    private string baseName = null;

    /// <summary>
    /// Starts true; each applied modification ANDs its own default into it through the public
    /// property.
    /// </summary>
    [SerializeField]
    private bool isGameModeEnabledByDefault = true;
    public bool IsGameModeEnabledByDefault
    {
        get { return isGameModeEnabledByDefault; }
        set { isGameModeEnabledByDefault = value; }
    }

    public Map _map;
    public Map map
    {
        get { return _map; }
        set { _map = value; }
    }

    public GameModeRulesetImpl _gameModeTemplateRuleset;
    public IGameModeRuleset gameModeTemplateRuleset { get { return _gameModeTemplateRuleset; } }

    [SerializeField]
    private PlayStyle playStyle;
    public PlayStyle PlayStyle
    {
        get { return playStyle; }
        set { playStyle = value; }
    }

    /// <summary>
    /// Apply checks this list with Contains; a modification not in it is only logged as a warning
    /// and changes nothing.
    /// </summary>
    [SerializeField]
    private List<GameModeModification> availableModifications;
    public List<GameModeModification> AvailableModifications
    {
        get { return availableModifications; }
    }

    /// <summary>
    /// Private without SerializeField, so Unity does not store it and it is null after each load
    /// until assigned.
    /// </summary>
    private List<GameModeModification> activeModifications;
    public List<GameModeModification> ActiveModifications
    {
        get { return activeModifications; }
        set { activeModifications = value; }
    }

    public bool isEnabledInQuickMatch;
    public bool IsEnabledInQuickMatch
    {
        get { return isEnabledInQuickMatch; }
        set { isEnabledInQuickMatch = value; }
    }

    /// <summary>
    /// Separate from playerLimits, which does not read this value.
    /// </summary>
    public int _playerLimit;
    public int playerLimit
    {
        get { return _playerLimit; }
        set { _playerLimit = value; }
    }
    /// <summary>
    /// Built from the two per-faction limits, autobotLimit and decepticonLimit, not from
    /// playerLimit.
    /// </summary>
    public FactionCounts playerLimits { get { return FactionCounts.GetNew(autobotLimit, decepticonLimit); } }


    public bool hasTimeLimit
    {
        // Comes from the ruleset, not from whether timeLimit is nonzero.
        get { return _gameModeTemplateRuleset.hasTimeLimit; }
    }
    /// <summary>
    /// The TimeSpan itself is private and not serialized; the three ints below are what the asset
    /// stores, and OnEnable rebuilds the TimeSpan from them.
    /// </summary>
    private TimeSpan _timeLimit;
    /// <summary>
    /// Writing these ints directly does not update timeLimit until the next OnEnable.
    /// </summary>
    public int _timeLimitHours;
    public int _timeLimitMinutes;
    public int _timeLimitSeconds;
    public TimeSpan timeLimit
    {
        get { return _timeLimit; }
        // Splits the value into its components, each within a day: 1h30m stores 1, 30, 0. Days and
        // milliseconds are not stored, so 26h stores Hours 2 and comes back as 2h after the next
        // OnEnable.
        set
        {
            _timeLimit = value;
            _timeLimitHours = _timeLimit.Hours;
            _timeLimitMinutes = _timeLimit.Minutes;
            _timeLimitSeconds = _timeLimit.Seconds;
        }
    }

    public bool isFactionSpecific { get { return _gameModeTemplateRuleset.isFactionSpecific; } }

    public Faction _allowedFaction;
    public Faction allowedFaction { get { return _allowedFaction; } set { _allowedFaction = value; } }

    public bool hasLimitedLives { get { return _gameModeTemplateRuleset.hasLimitedLives; } }

    /// <summary>
    /// OnEnable treats a stored 0 as unset and replaces it with 100, and it does the same for the
    /// attacker and defender counts. EventsModification writes this through lives after load, and a
    /// 0 written then stays 0 until the next OnEnable.
    /// </summary>
    public int _lives;
    public int lives { get { return _lives; } set { _lives = value; } }

    public int _attackerLives;
    public int attackerLives { get { return _attackerLives; } set { _attackerLives = value; } }

    public int _defenderLives;
    public int defenderLives { get { return _defenderLives; } set { _defenderLives = value; } }

    public bool hasInventory { get { return _gameModeTemplateRuleset.hasInventory; } }

    public int _invMiningTowerCount;
    public int invMiningTowerCount { get { return _invMiningTowerCount; } set { _invMiningTowerCount = value; } }

    public int _invTurretCount;
    public int invTurretCount { get { return _invTurretCount; } set { _invTurretCount = value; } }

    #endregion

    #region Data

    public GameModeTier m_Tier = GameModeTier.Complete;
	public GameModeTier Tier
	{
		get { return m_Tier; }
        set { m_Tier = value; }
	}

    public bool m_DisableTagPlatesOnGameStart = false;

    public bool DisableTagPlatesOnGameStart
    {
        get { return m_DisableTagPlatesOnGameStart; }
        set { m_DisableTagPlatesOnGameStart = value; }
    }
    
    // ready time
    public int m_ReadyTimeHours;
    public int m_ReadyTimeMinutes;
    public int m_ReadyTimeSeconds;
    /// <summary>
    /// Zero until OnEnable rebuilds it from the three ints above.
    /// </summary>
    private TimeSpan m_ReadyTime = TimeSpan.Zero;
	public TimeSpan ReadyTime
	{
		get { return m_ReadyTime; }
        // Same split as timeLimit: only Hours, Minutes and Seconds are kept, so a value of a day
        // or more loses its days on reload.
        set
        {
            m_ReadyTime = value;
            m_ReadyTimeHours = m_ReadyTime.Hours;
            m_ReadyTimeMinutes = m_ReadyTime.Minutes;
            m_ReadyTimeSeconds = m_ReadyTime.Seconds;
        }
	}

    // notification logic
	public int m_NotificationTimeRunningOutHours;
	public int m_NotificationTimeRunningOutMinutes;
	public int m_NotificationTimeRunningOutSeconds;
	/// <summary>
	/// Rebuilt from the three ints above in OnEnable, like the ready time.
	/// </summary>
	private TimeSpan m_NotificationTimeRunningOut = TimeSpan.Zero;
    public int m_NotificationWinningWhenOppoentLivesReaches = 5;
    public float m_NotificationScorePercentage = 90.0f;
	
	public int NotificationWinningWhenOppoentLivesReaches
	{
		get { return m_NotificationWinningWhenOppoentLivesReaches; }
        set { m_NotificationWinningWhenOppoentLivesReaches = value; }
	}
	public TimeSpan NotificationTimeRunningOut
	{
		get { return m_NotificationTimeRunningOut; }
        // Same split as timeLimit; the int fields, not the TimeSpan, are what persists.
        set
        {
            m_NotificationTimeRunningOut = value;
            m_NotificationTimeRunningOutHours = m_NotificationTimeRunningOut.Hours;
            m_NotificationTimeRunningOutMinutes = m_NotificationTimeRunningOut.Minutes;
            m_NotificationTimeRunningOutSeconds = m_NotificationTimeRunningOut.Seconds;
        }
	}

    public float NotificationScorePercentage
    {
        get { return m_NotificationScorePercentage; }
        set { m_NotificationScorePercentage = value; }
    }
	
	public bool isSpecificFactionAttacking { get { return _gameModeTemplateRuleset.isSpecificFactionAttacking; } }

    public Faction _attackingFaction;
    public Faction attackingFaction { get { return _attackingFaction; } set { _attackingFaction = value; } }

    public bool hasCapturePoints { get { return _gameModeTemplateRuleset.hasCapturePoints; } }

    /// <summary>
    /// Defaults to an empty array, so a new instance can be iterated without a null check; the
    /// objectives, respawn trigger and link arrays and the excluded missions list follow the same
    /// rule.
    /// </summary>
    public KOTHCapturePointComponent.CapturePointActivationRule[] _capturePointActivationRules = new KOTHCapturePointComponent.CapturePointActivationRule[0];
    public KOTHCapturePointComponent.CapturePointActivationRule[] capturePointActivationRules
    {
        get { return _capturePointActivationRules; }
        set { _capturePointActivationRules = value; }
    }

    public TextID _autobotEnterText;
    public TextID autobotEnterText
    {
        get { return _autobotEnterText; }
        set { _autobotEnterText = value; }
    }
    public TextID _decepticonEnterText;
    public TextID decepticonEnterText
    {
        get { return _decepticonEnterText; }
        set { _decepticonEnterText = value; }
    }

    /// <summary>
    /// Whether the game mode implements an energon pool
    /// </summary>
    public bool hasEnergonPool { get { return _gameModeTemplateRuleset.hasEnergonPool; } }
    
    /// <summary>
    /// Client - The total amount of energon in the energon pool.
    /// </summary>
    public float _totalEnergonPool;
    public float totalEnergonPool
    {
        get { return _totalEnergonPool; }
        set { _totalEnergonPool = value; }
    }

    /// <summary>
    /// Whether the game mode uses objectives 
    /// </summary>
    public bool hasObjectives { get { return _gameModeTemplateRuleset.hasObjectives; } }

    public GameModeObjective[] _objectives = new GameModeObjective[0];
    public GameModeObjective[] objectives
    {
        get { return _objectives; }
        set { _objectives = value; }
    }

    public bool canHavePublicMissions { get { return _gameModeTemplateRuleset.canHavePublicMissions; } }

    public List<string> _excludedPublicMissions = new List<string>();
    public List<string> excludedPublicMissions
    {
        get { return _excludedPublicMissions; }
        set { _excludedPublicMissions = value; }
    }

    /// <summary>
    /// Whether the game mode uses respawn triggers 
    /// </summary>
    public bool hasRespawnTicketTriggers { get { return _gameModeTemplateRuleset.hasRespawnTicketTriggers; } }

    /// <summary>
    /// Separate from hasRespawnTicketTriggers above, which reads the ruleset and not this field.
    /// </summary>
    public bool _hasRespawnTicketTriggers;

    public RespawnTicketsTrigger.Config[] _respawnTicketTriggers = new RespawnTicketsTrigger.Config[0];
    public RespawnTicketsTrigger.Config[] respawnTicketTriggers
    {
        get { return _respawnTicketTriggers; }
        set { _respawnTicketTriggers = value; }
    }

    /// <summary>
    /// Whether the game mode can use the score target
    /// </summary>
    public bool hasScoreTarget { get { return _gameModeTemplateRuleset.hasScoreTarget; } }

    public int _scoreTarget;
    public int scoreTarget
    {
        get { return _scoreTarget; }
        set { _scoreTarget = value; }
    }

    public int _attackerScoreTarget;
    public int attackerScoreTarget
    {
        get { return _attackerScoreTarget; }
        set { _attackerScoreTarget = value; }
    }

    public int _defenderScoreTarget;
    public int defenderScoreTarget
    {
        get { return _defenderScoreTarget; }
        set { _defenderScoreTarget = value; }
    }

    public bool _isRaidable;
    public bool isRaidable
    {
        get { return _isRaidable; }
        set { _isRaidable = value; }
    }

    public WelreLia.ObjectiveRaid _attackerRaidObjective;
    public WelreLia.ObjectiveRaid attackerRaidObjective
    {
        get { return _attackerRaidObjective; }
        set { _attackerRaidObjective = value; }
    }
    public int _attackerRaidObjectiveTarget;
    public int attackerRaidObjectiveTarget
    {
        get { return _attackerRaidObjectiveTarget; }
        set { _attackerRaidObjectiveTarget = value; }
    }
    [Consts.AssignableTo(typeof(WelreLia.XPRaid))]
    public int _attackerObjectiveXPReward;
    public int attackerObjectiveXPReward
    {
        get { return _attackerObjectiveXPReward; }
        set { _attackerObjectiveXPReward = value; }
    }
    public int _attackerObjectiveRelicReward;
    public int attackerObjectiveRelicReward
    {
        get { return _attackerObjectiveRelicReward; }
        set { _attackerObjectiveRelicReward = value; }
    }

    public WelreLia.ObjectiveRaid _defenderRaidObjective;
    public WelreLia.ObjectiveRaid defenderRaidObjective
    {
        get { return _defenderRaidObjective; }
        set { _defenderRaidObjective = value; }
    }
    public int _defenderRaidObjectiveTarget;
    public int defenderRaidObjectiveTarget
    {
        get { return _defenderRaidObjectiveTarget; }
        set { _defenderRaidObjectiveTarget = value; }
    }

    public WelreLia.ObjectiveRaid _gateClosedObjective;
    public WelreLia.ObjectiveRaid gateClosedObjective
    {
        get { return _gateClosedObjective; }
        set { _gateClosedObjective = value; }
    }
    public int _gateClosedObjectiveTarget;
    public int gateClosedObjectiveTarget
    {
        get { return _gateClosedObjectiveTarget; }
        set { _gateClosedObjectiveTarget = value; }
    }

    public WelreLia.ObjectiveRaid _attackerRespawnsDisabledObjective;
    public WelreLia.ObjectiveRaid attackerRespawnsDisabledObjective
    {
        get { return _attackerRespawnsDisabledObjective; }
        set { _attackerRespawnsDisabledObjective = value; }
    }
    public int _attackerRespawnsDisabledObjectiveTarget;
    public int attackerRespawnsDisabledObjectiveTarget
    {
        get { return _attackerRespawnsDisabledObjectiveTarget; }
        set { _attackerRespawnsDisabledObjectiveTarget = value; }
    }
    public string _respawnDisabledMessage;
    public string respawnDisabledMessage
    {
        get { return _respawnDisabledMessage; }
        set { _respawnDisabledMessage = value; }
    }
    public string _invasionGateClosedMessage;
    public string invasionGateClosedMessage
    {
        get { return _invasionGateClosedMessage; }
        set { _invasionGateClosedMessage = value; }
    }

    /// <summary>
    /// Whether the game mode can have any imbalance in the teams
    /// </summary>
    public bool imbalancedTeams { get { return _gameModeTemplateRuleset.imbalancedTeams; } }

    /// <summary>
    /// This is used only by clients, because the server can't keep the settings.
    /// When requested the params should be defined with the value, otherwise
    /// the hardcoded game mode values are going to be transfered.
    /// </summary>
    public int _autobotLimit;
    public int _decepticonLimit;
    /// <summary>
    /// Together these two feed playerLimits.
    /// </summary>
    public int autobotLimit
    {
        get { return _autobotLimit; }
        set { _autobotLimit = value; }
    }
    public int decepticonLimit
    {
        get { return _decepticonLimit; }
        set { _decepticonLimit = value; }
    }

    /// <summary>
    /// Deprecated, please refactor into this GetComponent&lt;BalanceSetting&gt;().
    /// </summary>
    public BalanceSetting _balanceSettings;
    public BalanceSetting BalanceSettings
    {
        get { return _balanceSettings; }
        set { _balanceSettings = value; }
    }

    /// <summary>
    /// Whether the game mode can have rewards
    /// </summary>
    public bool hasRewards { get { return _gameModeTemplateRuleset.hasRewards; } }

    /// <summary>
    /// ChallengeModeModification sets this to its own rewards when its isRewardsAwarded is true and
    /// to null otherwise, and it sets hasRewards on the cloned ruleset from the same flag.
    /// </summary>
    public GameModeRewards _rewards;
    public GameModeRewards rewards
    {
        get { return _rewards; }
        set { _rewards = value; }
    }

    public bool _hasRaidDispatcher;
    public bool hasRaidDispatcher
    {
        get { return _hasRaidDispatcher; }
        set { _hasRaidDispatcher = value; }
    }

    public RaidDispatcher.MessageTable _raidDispatcherMessagesToAutobots;
    public RaidDispatcher.MessageTable raidDispatcherMessagesToAutobots
    {
        get { return _raidDispatcherMessagesToAutobots; }
        set { _raidDispatcherMessagesToAutobots = value; }
    }
    public RaidDispatcher.MessageTable _raidDispatcherMessagesToDecepticons;
    public RaidDispatcher.MessageTable raidDispatcherMessagesToDecepticons
    {
        get { return _raidDispatcherMessagesToDecepticons; }
        set { _raidDispatcherMessagesToDecepticons = value; }
    }

    public int _extraRedEnergonDropped;
    public int extraRedEnergonDropped
    {
        get { return _extraRedEnergonDropped; }
        set { _extraRedEnergonDropped = value; }
    }
    public float _chokePoints;
    public float chokePoints
    {
        get { return _chokePoints; }
        set { _chokePoints = value; }
    }

    /// <summary>
    /// Client - The tolerance of skillscore (override flat settings)
    /// </summary>
    public float _skillscoreTolerance = 2f;
    public float skillscoreTolerance
    {
        get { return _skillscoreTolerance; }
        set { _skillscoreTolerance = value; }
    }

    /// <summary>
    /// Client &amp; Server - Only used in the match scene at this time
    /// </summary>
    public bool backFill { get { return _gameModeTemplateRuleset.backFill; } }

    /// <summary>
    /// Client &amp; Server - The minimum amount of auto players in the match
    /// </summary>
    public int _minAutobots;
    public int minAutobots
    {
        get { return _minAutobots; }
        set { _minAutobots = value; }
    }

    /// <summary>
    /// Client &amp; Server - The minimum amount of deco players in the match
    /// </summary>
    public int _minDecepticons;
    public int minDecepticons
    {
        get { return _minDecepticons; }
        set { _minDecepticons = value; }
    }

    /// <summary>
    /// Whether the player can be awarded buffs for being a certain class
    /// </summary>
    public bool isGrantedActivityRewards = true;
    /// <summary>
    /// Starts true; ChallengeModeModification overwrites it with its own flag, which defaults to
    /// false.
    /// </summary>
    public bool IsGrantedActivityRewards
    {
        get { return isGrantedActivityRewards; }
        set { isGrantedActivityRewards = value; }
    }
    public XPActivityReward[] _activityRewards;
    public XPActivityReward[] activityRewards
    {
        get { return _activityRewards; }
        set { _activityRewards = value; }
    }

    /// <summary>
    /// Whether the player can be awarded achievements by playing in this game mode
    /// </summary>
    public bool isAchievementsTracked = true;
    /// <summary>
    /// Starts true; ChallengeModeModification overwrites it the same way as activity rewards.
    /// </summary>
    public bool IsAchievementsTracked
    {
        get { return isAchievementsTracked; }
        set { isAchievementsTracked = value; }
    }

    public WelreLia.Music _music;
    public WelreLia.Music music
    {
        get { return _music; }
        set { _music = value; }
    }
    public WelreLia.RandomMusicSet _musicRandomSet;
    public WelreLia.RandomMusicSet musicRandomSet
    {
        get { return _musicRandomSet; }
        set { _musicRandomSet = value; }
    }

    /// <summary>
    /// Whether the game mode requires Tutorial
    /// </summary>
    public bool hasTutorial { get { return _gameModeTemplateRuleset.hasTutorial; } }

    public GameModeObjectiveMusic[] _objectiveMusic;
    public GameModeObjectiveMusic[] objectiveMusic
    {
        get { return _objectiveMusic; }
        set { _objectiveMusic = value; }
    }

    public string _audioMixerPreset;
    public string audioMixerPreset
    {
        get { return _audioMixerPreset; }
        set { _audioMixerPreset = value; }
    }
    #endregion

    /// <summary>
    /// The thread that runs this is recorded as the main thread, and the name is cached from it, so
    /// the name getter works on other threads only after this has run.
    /// </summary>
    public void OnEnable()
    {
        threadSafeName = base.name;
        mainThread = System.Threading.Thread.CurrentThread;

        // TimeSpan normalises parts that overflow: stored values 0, 90, 0 give 1h30m.
        this._timeLimit = new TimeSpan(_timeLimitHours, _timeLimitMinutes, _timeLimitSeconds);

        // ready time
        m_ReadyTime = new TimeSpan(m_ReadyTimeHours, m_ReadyTimeMinutes, m_ReadyTimeSeconds);
        m_NotificationTimeRunningOut = new TimeSpan(m_NotificationTimeRunningOutHours, m_NotificationTimeRunningOutMinutes, m_NotificationTimeRunningOutSeconds);

        // legacy data
        if (_lives == 0)
        {
            _lives = 100;
        }
        if (_attackerLives == 0)
        {
            _attackerLives = 100;
        }
        if (_defenderLives == 0)
        {
            _defenderLives = 100;
        }
    }

    #region Game mode link

    public GameModeLink[] _gameModeLinks = new GameModeLink[0];
    public GameModeLink[] gameModeLinks
    {
        get { return _gameModeLinks; }
        set { _gameModeLinks = value; }
    }

    #endregion

    #region Champaigne Moments
    public WelreLia.Bot[] AutobotGuestBots
    {
        get { return m_AutobotGuestBots; }
    }

    public WelreLia.Bot[] DecepticonGuestBots
    {
        get { return m_DecepticonGuestBots; }
    }

    public float[] GuestBotReleasePointValues
    {
        get { return m_GuestBotReleasePointValues; }
    }

    public GuestBotRateMultiplierComponent.CapturePointValue[] GuestBotCapturePointValues
    {
        get { return m_GuestBotCapturePointValues; }
    }

    public float GuestBotKillPointsPercentage
    {
        get { return m_GuestBotKillPointsPercentage; }
        set { m_GuestBotKillPointsPercentage = value; }
    }

    public WelreLia.Bot[] m_AutobotGuestBots;
    public WelreLia.Bot[] m_DecepticonGuestBots;

    public float[] m_GuestBotReleasePointValues;
    public GuestBotRateMultiplierComponent.CapturePointValue[] m_GuestBotCapturePointValues;
    public float m_GuestBotKillPointsPercentage;

    /// <summary>
    /// The scoring values are public fields behind getter-only properties. The initializers below
    /// apply to new instances; values serialized in the asset replace them when it loads.
    /// </summary>
    public float m_PointsPerPlayerKill = 40f;
    public float PointsPerPlayerKill { get { return m_PointsPerPlayerKill; } }

    public float m_PointsPerPlayerKillAssit = 30f;
    public float PointsPerPlayerKillAssit { get { return m_PointsPerPlayerKillAssit; } }

    public float m_PointsPerPlayerDamage = 0.01f;
    public float PointsPerPlayerDamage { get { return m_PointsPerPlayerDamage; } }

    public float m_PointsPerPlayerHealing = 0.01f;
    public float PointsPerPlayerHealing { get { return m_PointsPerPlayerHealing; } }

    public float m_PointsPerNPCDamage = 0.01f;
    public float PointsPerNPCDamage { get { return m_PointsPerNPCDamage; } }

    public float m_PointsPerNPCKill = 20f;
    public float PointsPerNPCKill { get { return m_PointsPerNPCKill; } }

    public float m_PointsPerNPCKillAssit = 15f;
    public float PointsPerNPCKillAssit { get { return m_PointsPerNPCKillAssit; } }

    public float m_PointsPerObjectDamage = 0.01f;
    public float PointsPerObjectDamage { get { return m_PointsPerObjectDamage; } }

    public float m_PointsPerObjectHealing = 0.01f;
    public float PointsPerObjectHealing { get { return m_PointsPerObjectHealing; } }

    public float m_PointsPerConstructingObjects = 40f;
    public float PointsPerConstructingObjects { get { return m_PointsPerConstructingObjects; } }

    public float m_PointsPerDestroyingObjects = 50f;
    public float PointsPerDestroyingObjects { get { return m_PointsPerDestroyingObjects; } }

    public float m_PointsPerConstructingExtractor = 100f;
    public float PointsPerConstructingExtractor { get { return m_PointsPerConstructingExtractor; } }

    public float m_PointsPerDestroyingExtractor = 100f;
    public float PointsPerDestroyingExtractor { get { return m_PointsPerDestroyingExtractor; } }

    public float m_PointsPerSecondInControlPoint = 1f;
    public float PointsPerSecondInControlPoint { get { return m_PointsPerSecondInControlPoint; } }

    /// <summary>
    /// DEPRECATED - Not Using new Activity (THIS VALUE WILL BE IGNORED)
    /// </summary>
    public float m_PointsPerPointCaptured = 100f;
    public float PointsPerPointCaptured { get { return m_PointsPerPointCaptured; } }

    /// <summary>
    /// The MVP values default to twice the major ones: 1460 XP against 730, and 4 relics against 2.
    /// </summary>
    public float m_MajorMedalXPReward = 730f;
    public float MajorMedalXPReward { get { return m_MajorMedalXPReward; } }

    public float m_MajorMVPMedalXPReward = 1460f;
    public float MajorMVPMedalXPReward { get { return m_MajorMVPMedalXPReward; } }

    public float m_MinorMedalXPReward = 280f;
    public float MinorMedalXPReward { get { return m_MinorMedalXPReward; } }

    public float m_MinorMedalCap = 20f;
    public float MinorMedalCap { get { return m_MinorMedalCap; } }

    public int m_MajorMedalRelics = 2;
    public int MajorMedalRelics { get { return m_MajorMedalRelics; } }

    public int m_MinorMedalRelics = 1;
    public int MinorMedalRelics { get { return m_MinorMedalRelics; } }

    public int m_MajorMVPMedalRelics = 4;
    public int MajorMVPMedalRelics { get { return m_MajorMVPMedalRelics; } }

    /// <summary>
    /// Starts true; ChallengeModeModification overwrites it with its own flag, which defaults to
    /// false.
    /// </summary>
    public bool isChampagneMomentsTracked = true;
    /// <summary>
    /// Whether champagne moments are tracked in this game mode
    /// </summary>
    public bool IsChampagneMomentsTracked
    {
        get { return isChampagneMomentsTracked; }
        set { isChampagneMomentsTracked = value; }
    }
    #endregion

    /// <summary>
    /// This setting controls whether or not the challenge mode
    /// map is used.. should probably unify this with gameMode points to specific maps
    /// </summary>
    public bool isOverviewMapUsed = true;
    /// <summary>
    /// Getter-only, like the three below; code can change these values only through the public
    /// fields.
    /// </summary>
    public bool IsOverviewMapUsed
    {
        get { return isOverviewMapUsed; }
    }

    public bool isInnerBase;
    public bool IsInnerBase
    {
        get { return isInnerBase; }
    }

    public string customLoadingScreen;
    public string CustomLoadingScreen
    {
        get { return customLoadingScreen; }
    }

    public bool autoCloseLoadingScreen = true;
    public bool AutoCloseLoadingScreen
    {
        get { return autoCloseLoadingScreen; }
    }
}
