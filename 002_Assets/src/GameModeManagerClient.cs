/*
 * Runs the client side of a game mode: it keeps one static instance, set in Awake, and reacts to
 * client application state, running Setup when a game mode loads and Shutdown when the server
 * changes. Start looks up the notification and player status components on the same object. Setup
 * passes the ruleset to them and adds faction lighting when the ruleset asks for it, and CleanUp
 * resets objectives and removes that lighting. Server RPCs write surrender, game over,
 * near-completion, start-time and state data into fields the query methods read back.
 */
using UnityEngine;
using System;
using Jboy;
using Logging;

public class GameModeManagerClient : GameModeManager
{
	/// <summary>
	/// Each Awake overwrites this, so Get returns the most recently awoken manager, or null before
	/// any Awake.
	/// </summary>
	private static GameModeManagerClient instance;
	private GameModeNotifications notifications;
	private GameModePlayerStatus playerStatus;

	public float StartTimeAdjustment { get; private set; }
	public bool ShowTimeUntilStart { get; private set; }


	public GameModeManagerClient() : base()
	{		
	}


    public static GameModeManagerClient Get()
    {
        return instance;
    }


	public GameModeNotifications GameModeNotifications
	{
		get
		{
			return notifications;
		}
	}


	public GameModePlayerStatus PlayerStatus
	{
		get
		{
			return playerStatus;
		}
	}


	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}


	protected override void Start()
	{
		base.Start();

        notifications = GetComponent<GameModeNotifications>();

        if (notifications == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModeManager Start - failed to find GameModeNotifications");
        }

        playerStatus = GetComponent<GameModePlayerStatus>();

        if (playerStatus == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModeManager Start - failed to find GameModePlayerStatus");
        }
	}


	void OnEnable()
	{			
		// Subscribing here and unsubscribing in OnDisable means a disabled manager gets no client
		// state changes.
		ClientApplication.OnClientApplicationStateChanged += ClientStateChanged;				
	}


	void OnDisable()
	{
		ClientApplication.OnClientApplicationStateChanged -= ClientStateChanged;
	}


	public void ClientStateChanged(ClientApplication.ClientState a_state)
	{
        switch (a_state)
        {						
            case ClientApplication.ClientState.LOADING_GAME_MODE:
                {
					Setup(ClientApplication.instance.CurrentGameMode);
                    break;
                }

            case ClientApplication.ClientState.CHANGE_SERVER:
                {
                    Shutdown();
                    break;
                }

        }
	}


    public override void Setup(IGameMode a_gameModeInfo)
    {   
        base.Setup(a_gameModeInfo);

        // This uses Unity's bool conversion, so a component that Start failed to find is skipped
        // rather than dereferenced.
        if (notifications)
        {
            notifications.SetRulesetForNotifications(m_gameMode.gameModeTemplateRuleset.rulesetId);
        }

        if (playerStatus)
        {
            playerStatus.PlayerStatusSetup();
        }

        if (m_gameMode.gameModeTemplateRuleset.hasFactionDynamicLighting)
        {
            // The lighting component is added on each Setup where the ruleset asks for it; CleanUp
            // removes it.
            gameObject.AddComponent<FactionDynamicLighting>();
        }
    }


	protected override void CleanUp()
	{
		base.CleanUp();
        Objectives.InitialiseValues();

        FactionDynamicLighting lighting = GetComponent<FactionDynamicLighting>();
        if (lighting != null)
        {
            Destroy(lighting);
        }
    }

    /// <summary>
    /// This returns the first positive score any rule reports, in m_rules order, and 0 if none
    /// does. For example, rules returning 0, 5 and 3 give 5.
    /// </summary>
    public int GetScore(Faction faction)
    {
        foreach(var rule in m_rules)
        {
            var retVal = rule.GetScore(faction);
            if(retVal > 0)
            {
                return retVal;
            }
        }
        return 0;
    }

	public bool IsWaitingForPlayers()
	{
        // This and IsStartingMatch split the same start-delay check by ShowTimeUntilStart. Before
        // the SetShowTimeUntilStart RPC, remaining delay counts as waiting; after it, as starting.
        // Both are false with no timer or no delay left.
        if( !ShowTimeUntilStart && 
			m_RuleTimer != null && 
			m_RuleTimer.GetStartDelayLeft() > 0)
        {
            return true;
        }
		return false;
	}
	
	public bool IsStartingMatch()
	{
        if( ShowTimeUntilStart && 
			m_RuleTimer != null && 
			m_RuleTimer.GetStartDelayLeft() > 0)
        {
            return true;
        }
		return false;
	}
	
    public bool IsPlayerBlocked(GameObject playerGO)
    {
        // Blocking applies only to PvP matchmaking. Otherwise, or without a player status
        // component, no player is blocked.
        if (MatchmakingTypeExtensions.IsPvP(m_gameMode.gameModeTemplateRuleset.matchmakingType))
        {
            if (playerStatus != null)
            {
                return playerStatus.IsPlayerBlocked(playerGO);
            }
        }
        return false;
    }

    public override string Dump(string a_nameFilter)
    {
        string result = "";
        NetworkUserClient localPlayer = NetworkUserSingleton.instance.OwnerNetworkUser;
        // Without a local user or its PlayerControl, the whole dump is empty and the base dump is
        // skipped too.
        if (!localPlayer)
        {
            return String.Empty;
        }
        PlayerControl playerControl = localPlayer ? localPlayer.GetComponentInChildren<PlayerControl>() : null;
        if (!playerControl)
        {
            return String.Empty;
        }
        result = base.Dump(a_nameFilter);
        result += "-------------------------------------------\n";
        result += "\t\tGame Mode Manager Client:\n";
        result += "-------------------------------------------\n";
        result += "Current Player: \n";
        result += "--------------------\n";
        result += playerControl.Dump();
        result += "--------------------\n";
        return result;
    }


	[RPC]
    void SetFactionSurrendered(Faction faction)
    {
        m_surrenderedFaction = faction;
    }


	[RPC]
    void SetGameOver(Faction faction)
    {
        GameOver(faction);
        AudioManager.StopMusic();
    }


	[RPC]
    void SetModeNearlyComplete(string a_musicName)
    {
        // Music starts only on the first call; repeated RPCs just keep the flag set.
        if (!m_isNearlyComplete)
        {
            AudioManager.PlayMusic(a_musicName, null);
        }
        m_isNearlyComplete = true;
    }


	[RPC]
    void SetStartTimeAdjustment(float seconds)
    {
        this.StartTimeAdjustment = seconds;
    }


	[RPC]
    void SetShowTimeUntilStart()
    {
        ShowTimeUntilStart = true;
    }


    [RPC]
    void OnServerStateChanged(GameModeManagerState a_newState)
    {
		// The server's new state is applied only while the local state is Initialised or Running;
		// in any other state the RPC does nothing.
		switch(m_state)
		{
			case GameModeManagerState.Initialised:
			case GameModeManagerState.Running:
				ChangeState(a_newState);
				break;
		}
    }
}
