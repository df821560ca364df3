using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Abstract base for per-mode match rules; Setup adds components to this GameObject and CleanUp
/// destroys them, so each Setup must be paired with a Shutdown before the next.
/// </summary>
public abstract class GameModeManager : uLink.MonoBehaviour
{
	/////-i- Static
	
	/*============================================================================*/
	#region STATIC
	/// <summary>
	/// Get GameModeManager singleton; note that this will be null/not valid while on the main menu.
	/// </summary>
	public static GameModeManager Get()
	{
		return instance;
	}
        /// <summary>
        /// Only the first manager to run Awake claims this; a later one leaves it untouched and is
        /// not reachable through Get.
        /// </summary>
        private static GameModeManager instance = null;
        /// <summary>
        /// Notification on game mode manager state changes.
        /// </summary>
        public static event Action<GameModeManagerState> OnGameModeManagerStateChanged;

  	private static Action OnInitialised;
	
	/// <summary>
	/// Notification when game mode manager has been initialised - careful: if already initialised and you subscribe you will receieve the event immediately and then the first event should have been called before your subscription!
	/// </summary>
	public static event Action OnInitialisedCallback
	{
		// Late subscribers are invoked at once when a mode is already set, so a handler can run
		// once here and again on the next Initialised state change.
		add { OnInitialised += value; if(IsInitialised) { value(); } }
		remove { OnInitialised -= value; }
	}
	
	/// <summary>
	/// IsInitialised is true if the game mode manager and its stuff has been initialised.
	/// </summary>
	public static bool IsInitialised
	{
		// True from the point Setup assigns the mode, which is before rules and components exist
		// and before the Initialised state is raised.
		get { return instance != null && instance.m_gameMode != null; }
	}
	
	/// <summary>
	/// Get Game Mode Manager's rule of specified type; quicker than GetComponent.
	/// </summary>
	public static T GetRule<T>() where T : Component
	{
		// Unity's overloaded bool test also treats a destroyed manager as absent, not only a null
		// reference.
		if(!instance)
		{
			return null;
		}
		return instance.GetComponent<T>();
	}
	
	#endregion////////////////////////////////////////////////////////////////////
	/////-x- Static
	
	/////-i- Variables
	
	/*============================================================================*/
	#region VARIABLES
	
	public IGameMode GameMode
	{
		get { return m_gameMode; }
	}

	public IGameModeRuleset GameModeRuleset
	{
		get
		{
			if (m_gameMode != null)
				return m_gameMode.gameModeTemplateRuleset;
			return null;
		}
	}

	public Map Map
	{
		get
		{
			if (m_gameMode != null)
				return m_gameMode.map;
			return null;
		}
	}

	public GameModePlayerStatsManager PlayerStatsManager { get; private set; }
	public RaidManager RaidManager { get; private set; }
	public RaidDispatcher RaidDispatcher { get; private set; }
	
	/// <summary>
	/// IsGameOver is true when the game is over.
	/// </summary>
	public bool IsGameOver { get; protected set; }
	/// <summary>
	/// IsRunning is true until the game is over or has been shutdown.
	/// </summary>
	public bool IsRunning { get; protected set; }
	/// <summary>
	/// WinningFaction is the faction that has won, or Faction.UNKNOWN if no-one has won.
	/// </summary>
	public Faction WinningFaction
	{
		get { return m_winningFaction; }
	}
	/// <summary>
	/// SurrenderedFaction is the faction that has surrendered, or Faction.UNKNOWN if no-one has surrendered OR the game has ended before surrenders will trigger.
	/// </summary>
	public Faction SurrenderedFaction
	{
		get { return m_surrenderedFaction; }
	}

	protected GameModeManagerState m_state;
	
	protected Faction m_winningFaction = Faction.UNKNOWN;
	protected Faction m_surrenderedFaction = Faction.UNKNOWN;

	protected List<AudioRequire> m_audioRequireComponents = new List<AudioRequire>();
	
	// RULES/CONFIG
	protected IGameMode m_gameMode;
	protected bool m_isNearlyComplete;

	// Respawn ticket triggers
	protected RespawnTicketsTrigger[] m_respawnTicketTriggers;

	// Players		
	protected List<GameObject> m_allPlayers = new List<GameObject>();
	protected List<GameObject> m_autobotPlayers = new List<GameObject>();
	protected List<GameObject> m_decepticonPlayers = new List<GameObject>();
	protected DifficultyComponent m_difficultyComponent;
	protected CapturePointsManager m_capturePointsManager;
	protected GameModeObjectiveMusicTrigger m_musicTrigger;
	
	protected List<GameModeRule> m_rules = new List<GameModeRule>();
	
	
	#endregion////////////////////////////////////////////////////////////////////
	/////-x- Variables
	
	
	/////-i- Functions
	
	/*============================================================================*/
	#region FUNCTIONS
	/// <summary>
	/// Get how many players there are.
	/// Note: this is an estimate based on various things (players joining/leaving, etc), there are some circumstances in which it could be incorrect!
	/// </summary>
	public int PlayerCount()
	{
		if (m_allPlayers == null)
		{
			return 0;
		}
		return m_allPlayers.Count;
	}

	/// <summary>
	/// Get time remaining until start
	/// </summary>
	public float TimeRemainingUntilStart
	{
		get {
			// Only set when the mode has a time limit; with no timer the delay reads as zero.
			if (m_RuleTimer)
			{
				return (float)m_RuleTimer.GetStartDelayLeft();
			}
			return 0f;
		}
	}

	/// <summary>
	/// Get how many players there are on the specified faction.
	/// Note: this is an estimate based on various things (players joining/leaving, etc), there are some circumstances in which it could be incorrect!
	/// </summary>
	public int PlayerCount(Faction faction)
	{
		switch(faction)
		{
		case Faction.AUTOBOT:
			if (m_autobotPlayers == null)
			{
				return 0;
			}
			return m_autobotPlayers.Count;
		case Faction.DECEPTICON:
			if (m_decepticonPlayers == null)
			{
				return 0;
			}
			return m_decepticonPlayers.Count;
		default:
			// UNKNOWN and any other faction value count every player, not a side.
			return PlayerCount();
		}
	}

	/// <summary>
	/// Get all the players in this game mode, optionally for the specified faction.
	/// Note: this list is specific to this game mode only (not the whole game)
	/// </summary>
	public List<GameObject> GetPlayers(Faction faction = Faction.UNKNOWN)
	{
		// Returns the live lists, so callers that add or remove entries change the manager's own
		// tracking.
		switch(faction)
		{
		case Faction.AUTOBOT:
			return m_autobotPlayers;
		case Faction.DECEPTICON:
		return m_decepticonPlayers;
		default:
			return m_allPlayers;
		}
	}

	/// <summary>
	/// Allows the derived classes to handle a player spawning into the match.
	/// </summary>
	public virtual void PlayerJoined(GameObject player, Faction faction)
	{
		// The null-coalescing operator binds looser than the string concatenation, so the whole
		// message is the left operand and the right side is never used.
		Logging.Logger.Info<GameLog>(GameLog.MANAGERS, "GameModeManger: PlayerJoin: "+player+":"+faction+":"+m_gameMode ?? m_gameMode.name+":"+player.networkView.viewID);
		// Duplicate joins are ignored, so each player appears at most once in each list.
		if(!m_allPlayers.Contains(player))
		{
			m_allPlayers.Add(player);
		}
		if(faction == Faction.AUTOBOT)
		{
			if (!m_autobotPlayers.Contains(player))
			{
				m_autobotPlayers.Add(player);
			}
		}
		if(faction == Faction.DECEPTICON)
		{
			if (!m_decepticonPlayers.Contains(player))
			{
				m_decepticonPlayers.Add(player);
			}
		}
	}

	/// <summary>
	/// Allows the derived classes to handle a player despawning (or removing from) the match.
	/// </summary>
	public virtual void PlayerLeft(GameObject player, Faction faction)
	{
		Logging.Logger.Info<GameLog>(GameLog.MANAGERS, "GameModeManger: PlayerLeave: "+player+":"+faction+":"+m_gameMode ?? m_gameMode.name+":"+player.networkView.viewID);
		// Removal uses the faction passed in; a player who joined under a different faction stays
		// in that side's list.
		m_allPlayers.Remove(player);
		if(faction == Faction.AUTOBOT)
		{
			m_autobotPlayers.Remove(player);
		}
		if(faction == Faction.DECEPTICON)
		{
			m_decepticonPlayers.Remove(player);
		}
	}
	
	protected virtual void Awake()
	{
		Logging.Logger.Info<GameLog>(GameLog.MANAGERS, "GameModeManger: Awake");

		// Registers the debug dump command, which prints rule state and both faction lists.
		DebugCommands.Register(DbgCmd.game_mode_dump, true, null, DEBUG_DumpManager);

		// Remember my instance
		if(instance == null)
		{
			instance = this;
		}
		
		// Just for safety, build the lookups
		TextLookup.BuildLookup();
	}
	
	protected virtual void Start()
	{
		// Validate some required components
		PlayerStatsManager = GetComponent<GameModePlayerStatsManager>();
		
		if(!PlayerStatsManager)
		{
			Logging.Logger.Error<GameLog>(GameLog.MANAGERS, "GameModeManager failed to get GameModePlayerStatsManager");
		}
	}
	
	/// <summary>
	/// Prepare the game mode ready for initialisation when assigning players.
	/// </summary>
	public virtual void Setup(IGameMode gameMode)
	{
		// A mode already running is torn down first, so its rule components are not left on the
		// GameObject alongside the new ones.
		if(m_gameMode != null)
			Shutdown();
		
		ChangeState(GameModeManagerState.Initialising);

		Logging.Logger.Info<GameLog>(GameLog.MANAGERS, "GameModeManger: Setting up game mode "+gameMode+":"+gameMode ?? gameMode.name);
		
		// Remember the game mode
		m_gameMode = gameMode;

		// With a null mode the state stays Initialising; Initialised is never raised and
		// IsInitialised reads false.
		if(m_gameMode == null)
		{
			Logging.Logger.Error<GameLog>(GameLog.MANAGERS, "No Current Game Mode");
			return;
		}

        IGameModeRuleset gameModeRuleset = m_gameMode.gameModeTemplateRuleset;

        //Create game rules only if we have a set game mode
        SetupRules();

        if (gameModeRuleset.hasDifficulty)
        {
            m_difficultyComponent = gameObject.AddComponent<DifficultyComponent>();
            m_difficultyComponent.Init();
        }

		if (m_gameMode.hasRespawnTicketTriggers)
		{
			// One trigger component per configured entry, each paired with its config by index.
			m_respawnTicketTriggers = new RespawnTicketsTrigger[m_gameMode.respawnTicketTriggers.Length];
			for (int i = 0; i < m_gameMode.respawnTicketTriggers.Length; i++)
			{
				m_respawnTicketTriggers[i] = gameObject.AddComponent<RespawnTicketsTrigger>();
				m_respawnTicketTriggers[i].config = m_gameMode.respawnTicketTriggers[i];
			}
		}

		if (m_gameMode.isRaidable)
		{			
			RaidManager = gameObject.AddComponent<RaidManager>();
            RaidManager.Init(this, m_gameMode);
		}
		
		if (m_gameMode.hasRaidDispatcher)
		{
			RaidDispatcher = gameObject.AddComponent<RaidDispatcher>();
            RaidDispatcher.Init(this, m_gameMode);
		}
		
		//Create Capture point manager if this game mode has capture points
		if ( m_gameMode.hasCapturePoints )
	    {
    		m_capturePointsManager = gameObject.AddComponent<CapturePointsManager>();
		}
        
        //create music trigger if this mode has music for objectives
        if ( m_gameMode.objectiveMusic != null && m_gameMode.objectiveMusic.Length > 0 )
        {
            m_musicTrigger = gameObject.AddComponent<GameModeObjectiveMusicTrigger>();
            m_musicTrigger.Initialise( m_gameMode.objectiveMusic );
        }

		//Add required audio bundles
		AddAudioRequireComponent("GUI/InGame"); //needed on all game modes

		if (m_gameMode.gameModeTemplateRuleset.requiredAudioBundles != null)
		{
			foreach (string audioBundle in m_gameMode.gameModeTemplateRuleset.requiredAudioBundles)
			{
 				AddAudioRequireComponent(audioBundle);
			}
        }
		if (m_gameMode.canHavePublicMissions)
		{
            AddAudioRequireComponent("GUI/GameModes/PublicMissions");
		}

        AddAudioRequireComponent("GUI/Interfaces/Build_Menu");

		// Flags and factions are reset only after every component exists, so IsRunning is not
		// reported for a half-built mode.
		IsGameOver = false;
		IsRunning = true;
		m_winningFaction = Faction.UNKNOWN;
		m_surrenderedFaction = Faction.UNKNOWN;
		
		if(PlayerStatsManager)
        {
			PlayerStatsManager.Reset();
			PlayerStatsManager.SetGameMode(gameMode);
		}
		
		// Raised last, which fires OnInitialised subscribers once everything above is in place.
		ChangeState(GameModeManagerState.Initialised);
	}
		
	private void AddRule<T>() where T : GameModeRule
	{
		Logging.Logger.Info<GameLog>(GameLog.MANAGERS, "GameModeManger: AddRule: "+typeof(T));
		// A duplicate is only logged; a second component is still added and registered.
		if(gameObject.GetComponent<T>() != null)
		{
			Logging.Logger.Error<GameLog>(GameLog.MANAGERS, "Rule: "+ gameObject.GetComponent<T>()+" is already running on the Manager!");
		}
		var rule = gameObject.AddComponent<T>();
		rule.Init(this, m_gameMode);
		m_rules.Add(rule);
	}

    protected GameModeRuleTimer m_RuleTimer;

	private void SetupRules()
	{
		if ( m_gameMode.hasLimitedLives )
		{
			AddRule<GameModeRuleTickets>();
		}
		if ( m_gameMode.hasTimeLimit )
		{
			AddRule<GameModeRuleTimer>();
            // AddRule has just appended the timer, so the last entry in the rule list is that
            // timer.
            m_RuleTimer = m_rules.Last() as GameModeRuleTimer;
		}
		if ( m_gameMode.hasObjectives )
		{
			AddRule<GameModeRuleObjective>();
		}
		if ( m_gameMode.hasScoreTarget )
		{
			AddRule<GameModeRuleScore>();
		}
		if ( m_gameMode.hasInventory )
		{
			AddRule<GameModeRuleInventory>();
		}
		if ( m_gameMode.hasEnergonPool )
		{
			AddRule<GameModeRuleEnergonPool>();
		}
		if ( m_gameMode.gameModeTemplateRuleset.hasTutorial )
		{
			AddRule<GameModeRuleTutorial>();
		}
	}

	private void AddAudioRequireComponent(string bundleName)
	{
		AudioRequire temp = gameObject.AddComponent<AudioRequire>();
		temp.BundleName = bundleName;
		m_audioRequireComponents.Add(temp);
	}
	
	/// <summary>
	/// Subscribers to OnGameOverHandler run before the rules are disabled, so they still see the
	/// rules active.
	/// </summary>
	protected virtual void GameOver(Faction winner)
	{
		Logging.Logger.Info<GameLog>(GameLog.MANAGERS, "GameModeManger: Game Over!\n"+winner+" Wins!");
		ChangeState(GameModeManagerState.GameOver);
		IsRunning = false;
		IsGameOver = true;

		m_winningFaction = winner;
		if(OnGameOverHandler != null)
		{
			OnGameOverHandler(winner);
		}
		
		// Turn off all rules (could wait until the server has shut down, but unnecessary bandwidth/CPU/GameRulesHash / etc if we do it now)
		foreach(GameModeRule rule in m_rules)
		{
			// Rules are only disabled here, not destroyed; CleanUp removes them.
			MonoBehaviour tmp = rule as MonoBehaviour;
			if(tmp)
			{
				tmp.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Called when a faction has surrendered.
	/// </summary>
	public virtual void FactionSurrendered(Faction faction)
	{
		// A faction other than the two sides leaves the winner as it was, so GameOver may be
		// called with UNKNOWN.
		m_surrenderedFaction = faction;
		
		// Cause that faction to lose, and the other faction to win.
		if(faction == Faction.AUTOBOT)
		{
			m_winningFaction = Faction.DECEPTICON;
		}
		if(faction == Faction.DECEPTICON)
		{
			m_winningFaction = Faction.AUTOBOT;
		}
		
		GameOver(m_winningFaction);
	}
	
	/// <summary>
	/// Notification when the game is over, with the winning faction.
	/// </summary>
	public event Action<Faction> OnGameOverHandler;

	
	/// <summary>
	/// Prepare for cleanup & shutdown.
	/// </summary>
	public virtual void Shutdown()
	{
		Logging.Logger.Info<GameLog>(GameLog.MANAGERS, "GameModeManger: Shutdown: "+m_gameMode ?? m_gameMode.name);
		
		// Subscribers see ShuttingDown while components still exist and Uninitialised after they
		// are gone.
		ChangeState(GameModeManagerState.ShuttingDown);

		CleanUp();
		
		ChangeState(GameModeManagerState.Uninitialised);
	}
	
	/// <summary>
	/// Cleanup the components used for the current game mode.
	/// </summary>
	protected virtual void CleanUp()
	{
		Logging.Logger.Info<GameLog>(GameLog.MANAGERS, "GameModeManger: CleanUp: "+m_gameMode ?? m_gameMode.name);
		
		foreach(GameModeRule rule in m_rules)
		{
			// Each rule gets its own CleanUp call before its component is destroyed.
			rule.CleanUp();
			MonoBehaviour tmp = rule as MonoBehaviour;
			if(tmp)
			{
				Destroy(tmp);
			}
		}
		m_rules.Clear();
		
		if (m_capturePointsManager != null)
		{
			Destroy(m_capturePointsManager);
			m_capturePointsManager = null;
		}

		if (RaidManager != null)
		{
			Destroy(RaidManager);
			RaidManager = null;
		}

		if (RaidDispatcher != null)
		{
			Destroy(RaidDispatcher);
			RaidDispatcher = null;
		}
		
		if (m_respawnTicketTriggers != null)
		{
			foreach (var respawnTicketTrigger in m_respawnTicketTriggers)
			{
				Destroy(respawnTicketTrigger);
			}
			m_respawnTicketTriggers = null;
		}

		if (m_musicTrigger != null)
		{
			Destroy(m_musicTrigger);
			m_musicTrigger = null;
		}

		if (m_difficultyComponent != null)
		{
			Destroy(m_difficultyComponent);
			m_difficultyComponent = null;
		}

		foreach (var audioRequire in m_audioRequireComponents)
		{
			Destroy(audioRequire);
		}
		m_audioRequireComponents.Clear();

		if (PlayerStatsManager)
        {
			PlayerStatsManager.Reset();
		}

		IsGameOver = false;
		IsRunning = false;
		// Clearing the mode makes IsInitialised false and lets the next Setup skip the extra
		// Shutdown.
		m_gameMode = null;
		m_surrenderedFaction = Faction.UNKNOWN;
	}

	//-------------------------------------------------------------------------
	protected void ChangeState(GameModeManagerState state)
	{
		Logging.Logger.Info<GameLog>(GameLog.MANAGERS, "GameModeManger ChangeState: "+m_state+" -> "+state);
		// Repeating a state is only warned about; listeners are still notified again.
		if(m_state == state)
		{
			Logging.Logger.WarningConcat<GameLog>(GameLog.MANAGERS, "GameModeManger is already in state '{0}'.", state);
		}
		// Notify the outside world of the state change
		if(OnGameModeManagerStateChanged != null)
		{
			OnGameModeManagerStateChanged(state);
		}
		if(state == GameModeManagerState.Initialised)
		{
			if(OnInitialised != null)
			{
				OnInitialised();
			}
		}
		
		// The stored state is updated after listeners run, so during notification m_state still
		// holds the previous state.
		m_state = state;
	}
	
	#endregion////////////////////////////////////////////////////////////////////
	/////-x- Functions
	
		//////////////////////////////////////////////////////////////////////////
	// DEBUG
	//////////////////////////////////////////////////////////////////////////
	void OnDestroy()
	{
		// Marks the game over on teardown so anything reading the flag while the scene unloads
		// treats the match as ended.
		IsGameOver = true;
	}
	
	public object DEBUG_DumpManager(string unused, uLink.NetworkPlayer sender)
	{
		return DEBUG_DumpManager();
	}
	
	public object DEBUG_DumpManager()
	{
		string ret = "\n================================\n\t\tGame Mode Manager:\n================================\n";
        ret += "Time: " + System.DateTime.Now + "\n";
		ret = Dump(ret);
		ret = DumpPlayers(m_decepticonPlayers, ret+"Decepticon Players\n");
		ret = DumpPlayers(m_autobotPlayers, ret+"Autobot Players\n");
		ret += "================================\n\t\tGame Mode Manager End\n================================\n";
		Logging.Logger.Warning<GameLog>(GameLog.MANAGERS, ret);
		return ret;
	}
	
	string DumpPlayers(List<GameObject> playerList, string ret)
	{
		// Null entries are logged and skipped but still included in the count.
		ret += "Count: "+playerList.Count+"\n";
		foreach(GameObject player in playerList)
		{
			if(player == null)
			{
				Logging.Logger.Error<GameLog>(GameLog.MANAGERS, "a Player in this list is null: "+playerList);
				continue;
			}
			
			Faction faction = FactionProvider.GetFaction(player, true);
			int layer = player.layer;
			ret += "\t "+player+":"+faction+":"+LayerMask.LayerToName(layer)+"\n";
		}
		return ret;
	}
	
	virtual public string Dump(string ret)
	{
		ret += "Is Running: "+IsRunning+"\n";
		ret += "Is Game Over: "+IsGameOver+"\n";
		ret += "Winning Faction: "+m_winningFaction+"\n";
		
		ret += "-------- Rules -----------\n";
		foreach(GameModeRule rule in m_rules)
		{
			ret += "\t-- Rule: "+rule.ToString()+"\n";
			ret = rule.Dump(ret);
		}
		ret += "-------- Rules -----------\n";
		return ret;
	}
	
}
