/*
 * Tracks the time since the last key press and switches between a normal and an away state,
 * raising an event on each switch. Update must be called once per frame, and Setup must run first
 * so the debug logger and the UI availability feed are connected. The timeout is 8 minutes unless
 * the game is running, the player has spawned and the matchmaking UI is available; in that case a
 * value taken from the game mode ruleset is used.
 */
using System;
using System.Linq;
using UnityEngine;
using Logging;

public class DetectAwayFromKeyboard
{
    public enum AFKState
    {
        NormalInput,
        PlayerAway
    };

    public delegate void OnPlayerAwayFromKeyboardHandler();
    public event OnPlayerAwayFromKeyboardHandler OnPlayerAwayFromKeyboardEvent;

    public delegate void OnPlayerBackHandler();
    public event OnPlayerBackHandler OnPlayerBackEvent;

    public static readonly double AFK_NOTRUNNINGSTATE_SECONDS = 8 * 60; // 8 minutes

    /// <summary>
    /// Timeout used while in a match. It starts at the 8-minute value and is replaced from the game
    /// mode ruleset on client state changes.
    /// </summary>
    private double m_AFK_Normal_Seconds;

    private AFKState m_AFKState;
    private DateTime m_LastKeyInput;
    private bool m_GameAvailable;
    private bool m_PlayerSpawned;
    private bool m_UIAvailable;
    private AFKDebugHandlers m_DebugLogger;
    private bool m_stopDetecting = false;
    private PlayerControlClient m_PlayerControlClient;
    
    public DetectAwayFromKeyboard()
    {
        m_LastKeyInput = Now;
        m_DebugLogger = new AFKDebugHandlers();
        m_GameAvailable = false;
        m_AFK_Normal_Seconds = AFK_NOTRUNNINGSTATE_SECONDS;
    }

    void OnEnable()
    {
        ClientApplication.OnClientApplicationStateChanged += ClientStateChanged;
    }

    void OnDisable()
    {
        ClientApplication.OnClientApplicationStateChanged -= ClientStateChanged;
    }

    public void SetStopDetecting(bool stop)
    {
        UnityEngine.Debug.Log("Setting AFK detection to: " + stop);
        m_stopDetecting = stop;
    }

    public void Setup()
    {
        m_DebugLogger.SetupHandlers();
        TUUISocialRightQueueItem.UpdateUIMatchmakingAvailbility += UpdateUIAvailability; // event -> void function
    }

    public AFKState GetState()
    {
        return m_AFKState;
    }

    public void Update()
    {
        if (Input.anyKey || Input.anyKeyDown)
        {
            RefreshTimer();
            if (GetState() != AFKState.NormalInput)
            {
                SetAFKState(AFKState.NormalInput);
            }
        }

        bool playerObjectiveControlBlocked = false;
        // The player controller is looked up only once a local network user exists, and is kept
        // afterwards.
        if (m_PlayerControlClient == null && RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser != null)
            m_PlayerControlClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject.GetComponentInChildren<PlayerControlClient>();

        // While detection is stopped, the timer keeps being reset, so resuming never triggers an
        // immediate timeout.
        if (m_stopDetecting == true)
        {
            RefreshTimer();
            return;
        }

        if (m_PlayerControlClient)
        {
            playerObjectiveControlBlocked = m_PlayerControlClient.GetBlockedFromPlay();
            if (playerObjectiveControlBlocked == true)
            {
                RefreshTimer();
            }
        }

        // Entering the away state resets the timer, so while no input arrives the away event is
        // raised again after every further timeout.
        if ((Now - m_LastKeyInput).TotalSeconds > GetAFKSeconds() && playerObjectiveControlBlocked == false)
        {
            SetAFKState(AFKState.PlayerAway);
            RefreshTimer();
        }
    }

    private void UpdateUIAvailability(bool b)
    {
        m_UIAvailable = b;
    }

    private double GetAFKSeconds()
    {
        // Example: in a match, spawned, with the UI available and a ruleset warning of 90 seconds,
        // this gives 90; if any of the three flags is false, it gives 480.
        return m_GameAvailable && m_PlayerSpawned && m_UIAvailable ? m_AFK_Normal_Seconds : AFK_NOTRUNNINGSTATE_SECONDS;
    }

    /// <summary>
    /// The log line is written only on an actual change, but the matching event fires on every
    /// call.
    /// </summary>
    private void SetAFKState(AFKState newState)
    {
        if (newState != m_AFKState)
        {
            Logger.Info( GameLog.INPUT, string.Format("Changing AFK state from {0} tp  {1}  at {2} ", m_AFKState, newState, Now));
        }

        m_AFKState = newState;

        switch (newState)
        {
            case AFKState.NormalInput:
                OnPlayerBackEvent();
                break;
            case AFKState.PlayerAway:
                OnPlayerAwayFromKeyboardEvent();
                break;
        }
    }

    public void PlayerSpawned()
    {
        m_PlayerSpawned = true;
    }

    public void ClientStateChanged(ClientApplication.ClientState state)
    {
        bool lastState = m_GameAvailable;
        // Relies on the ordering of ClientState: any value at or after IN_GAME counts as running.
        m_GameAvailable = state >= ClientApplication.ClientState.IN_GAME;

        // Leaving the game clears the spawn flag, so PlayerSpawned must be called again for each
        // new match.
        if (!m_GameAvailable)
            m_PlayerSpawned = false;

        if (m_GameAvailable != lastState)
        {
            if (m_GameAvailable)
            {
                RefreshTimer();
            }

            Logger.Info(GameLog.INPUT, string.Format("Detect AFK Changing Running state from {0}  to  {1}  at {2} ", lastState, m_GameAvailable, Now));
        }

        if (GameModeManager.Get() != null)
        {
            if (GameModeManager.Get().GameModeRuleset != null)
            {
                // Sets a 30-second floor on the warning time, so a ruleset value of 20 becomes 30.
                m_AFK_Normal_Seconds = Math.Max(30, GameModeManager.Get().GameModeRuleset.KickUserWarningSeconds);
                Logger.Info( GameLog.INPUT, "DetectAwayFromKeyboard changed AFK normal timer to " + m_AFK_Normal_Seconds );
            }
        }
    }

    public static DateTime Now { get { return DateTime.UtcNow; } }
    private void RefreshTimer()
    {
        m_LastKeyInput = Now;
    }
}
