/*
 * Keeps a client-side copy of each player's match status in two faction lists. The lists are
 * filled and updated by RPCs (AddTo*, AddPreExisting*, *PlayerState, *PlayerHangarState,
 * RemoveFrom*). Each entry is a PlayerStatus that holds a view ID, a word of bit flags and a
 * countdown timer. Requests going the other way (ready, ready timer, 3v3/4v4 wait, next map timer,
 * hangar enter/leave) are sent to the server as named RPCs, but only when the view ID is already
 * in one of the lists; the Autobot list is checked first. GameObject overloads first resolve the
 * view ID of the owning NetworkUserClient. UpdatePlayerState raises UI and team-balance events by
 * comparing the old and new values, and m_LocalClientViewID, set once the network user is ready,
 * decides which branch is the local player's.
 */
using Assets.Scripts.Game.Events.Systems;
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NetworkViewID = uLink.NetworkViewID;
using NetworkView = uLink.NetworkView;
using RPCMode = uLink.RPCMode;

/// <summary>
/// Handles free-flow joining scenarios:
/// track and poll player library readiness
/// </summary>
public class GameModePlayerStatus : uLink.MonoBehaviour
{
    /// <summary>
    /// One player's status: a uint of State flags plus a countdown timer. The setters check some
    /// preconditions, log an error and refuse when they fail. SetState skips all of these checks.
    /// </summary>
    public class PlayerStatus
    {
        /// <summary>
        /// Each value is a distinct power of two, so any mix can be held in m_State at once. Raw
        /// words passed to SetState are read back through these same masks.
        /// </summary>
        private enum State : int
        {
            Ready = 0x01,
            StartAtThree = 0x02,
            StartAtFour = 0x04,
            FullyLoaded = 0x08,
            Playing = 0x10,
            NextMapDecision = 0x20,
            ReadyForNextMap = 0x40,
            TeamBalanceBuffApplied = 0x80,
            InHangarFromReady = 0x100,
            InHangarFromPlaying = 0x200,
            InHangarFromWaiting = 0x400,
            RespawnTimerActive = 0x800,
        };

        //CombatHUD 마커 표시를 위해서 등록 처리 하였습니다.
        private int m_connectionId;

        /// <summary>
        /// State starts at zero, so no flags are set: Blocked() is true and StartAt() reports 2.
        /// </summary>
        public PlayerStatus(NetworkViewID viewID, float fTimer, int _connectionId)
        {
            m_ViewID = viewID;
            m_State = 0;
            m_Timer = fTimer;
            m_connectionId = _connectionId;
        }

        /// <summary>
        /// XOR flips every bit that is set in Value, so calling it twice with the same value
        /// restores the state.
        /// </summary>
        private void ToggleBit(uint Value)
        {
            m_State ^= Value;
        }

        /// <summary>
        /// ANDs with the complement, so only the given bits are cleared and all the others stay.
        /// Unlike SetBits, it does not call RecordClientEvent.
        /// </summary>
        private void ClearBits(uint Value)
        {
            m_State = m_State & ~Value;
        }

        private uint TestBits(uint Value)
        {
            return m_State & Value;
        }

        /// <summary>
        /// ORs the flag in and then passes it to RecordClientEvent. Flags already set stay set.
        /// </summary>
        private void SetBits(State newState)
        {
            uint Value = (uint)newState;
            m_State = m_State | Value;
            RecordClientEvent(newState);
        }

        private void RecordClientEvent(State newState)
        {
        }

        public void SetTimer(float fTimer)
        {
            m_Timer = fTimer;
        }

        public NetworkViewID ViewID()
        {
            return m_ViewID;
        }

        /// <summary>
        /// Clearing removes only the Ready bit. Playing and the other flags are left as they are.
        /// </summary>
        public void SetReady(bool bReady)
        { 
            if (bReady)
            {
                SetBits(State.Ready);
            }
            else
            {
                ClearBits((uint)State.Ready);
            }
        }

        public bool Ready()
        {
            if (TestBits((uint)State.Ready) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Playing is only allowed once FullyLoaded is set; otherwise it logs, returns false and
        /// changes nothing. On success it drops Ready and zeroes the timer, so UpdateTimer stops
        /// counting down for this player. Passing false clears only Playing.
        /// </summary>
        public bool SetPlaying(bool bPlaying)
        {
            if (bPlaying)
            {
                if (FullyLoaded() == false)
                {
                    Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus PlayerStatus SetPlaying called on player who isn't fully loaded yet.");
                    return false;
                }

                ClearBits((uint)State.Ready);
                SetTimer(0.0f);
                SetBits(State.Playing);
            }
            else
            {
                ClearBits((uint)State.Playing);
            }

            return true;
        }

        public bool Playing()
        {
            if (TestBits((uint)State.Playing) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unloading also clears Ready, so a player who must reload cannot stay marked ready.
        /// Playing is not touched here.
        /// </summary>
        public void SetFullyLoaded(bool bFullyLoaded)
        {
            if (bFullyLoaded)
            {
                SetBits(State.FullyLoaded);
            }
            else
            {
                ClearBits((uint)State.Ready);
                ClearBits((uint)State.FullyLoaded);
            }
        }
        public bool FullyLoaded()
        {
            if (TestBits((uint)State.FullyLoaded) != 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// True whenever the Playing bit is clear, whatever other flags are set. IsPlayerBlocked
        /// applies the same rule to list entries.
        /// </summary>
        public bool Blocked()
        {
            if (TestBits((uint)State.Playing) == 0)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Entering the decision clears Playing and RespawnTimerActive first. Because
        /// NextMapDecision is then set, SetRespawnTimerActive refuses to arm the respawn timer
        /// again until the flag is cleared.
        /// </summary>
        public void SetNextMapDecision(bool bNextMapDecision)
        {
            if (bNextMapDecision)
            {
                ClearBits((uint)State.Playing);
                ClearBits((uint)State.RespawnTimerActive);
                SetBits(State.NextMapDecision);
            }
            else
            {
                ClearBits((uint)State.NextMapDecision);
            }

        }

        public bool NextMapDecision()
        {
            if (TestBits((uint)State.NextMapDecision) != 0)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Readiness for the next map is only accepted during a NextMapDecision; otherwise it logs
        /// and returns false. Clearing always succeeds and returns true.
        /// </summary>
        public bool SetReadyForNextMap(bool bReadyForNextMap )
        {
            if (bReadyForNextMap)
            {
                if (NextMapDecision() == false)
                {
                    Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus PlayerStatus SetReadyForNextMap called on player who is not making decision.");
                    return false;
                }

                SetBits(State.ReadyForNextMap);
            }
            else
            {
                ClearBits((uint)State.ReadyForNextMap);
            }
            return true;
        }

        public bool ReadyForNextMap()
        {
            if (TestBits((uint)State.ReadyForNextMap) != 0)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// The buff flag can only be set while Playing; a refused request is logged and not
        /// reported back. Clearing has no precondition.
        /// </summary>
        public void SetTeamBalanceBuff(bool bTeamBalanceBuff)
        {
            if (bTeamBalanceBuff)
            {
                if (Playing() == false)
                {
                    Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus PlayerStatus SetTeamBalanceBuff called on player who is not playing.");
                    return;
                }

                SetBits(State.TeamBalanceBuffApplied);
            }
            else
            {
                ClearBits((uint)State.TeamBalanceBuffApplied);
            }

        }

        public bool TeamBalanceBuffApplied()
        {
            if (TestBits((uint) State.TeamBalanceBuffApplied) != 0)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Arming needs Playing and must not happen once NextMapDecision or ReadyForNextMap is set.
        /// Either failure is logged and nothing changes. Disarming is unconditional.
        /// </summary>
        public void SetRespawnTimerActive(bool bRespawnTimerActive)
        {
            if (bRespawnTimerActive)
            {
                if (Playing() == false)
                {
                    Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus PlayerStatus SetRespawnTimerActive called on player who is not playing.");
                    return;
                }
                if ((NextMapDecision() == true) || (ReadyForNextMap() == true))
                {
                    Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus PlayerStatus SetRespawnTimerActive called on player after match ended");
                    return;
                }


                SetBits(State.RespawnTimerActive);
            }
            else
            {
                ClearBits((uint)State.RespawnTimerActive);
            }

        }

        public bool RespawnTimerActive()
        {
            if (TestBits((uint)State.RespawnTimerActive) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Entering records exactly one origin flag, chosen in priority order: Playing, then Ready,
        /// then waiting. A player who is both Playing and Ready gets InHangarFromPlaying. Leaving
        /// clears all three origin flags.
        /// </summary>
        public void SetInHangar(bool bInHangar)
        {
            if (bInHangar)
            {
                if (Playing())
                {
                    SetBits(State.InHangarFromPlaying);
                }
                else if (Ready())
                {
                    SetBits(State.InHangarFromReady);
                }
                else
                {
                    SetBits(State.InHangarFromWaiting);
                }
            }
            else
            {
                ClearBits((uint)State.InHangarFromReady);
                ClearBits((uint)State.InHangarFromPlaying);
                ClearBits((uint)State.InHangarFromWaiting);
            }

        }

        public bool InHangarFromReady()
        {
            if (TestBits((uint)State.InHangarFromReady) != 0)
            {
                return true;
            }

            return false;
        }

        public bool InHangarFromPlaying()
        {
            if (TestBits((uint)State.InHangarFromPlaying) != 0)
            {
                return true;
            }

            return false;
        }

        public bool InHangarFromWaiting()
        {
            if (TestBits((uint)State.InHangarFromWaiting) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both size bits are cleared first so at most one is ever set. Any value other than 3 or 4
        /// leaves neither set, which StartAt reads as 2; for example SetStartAt(5) makes StartAt()
        /// return 2.
        /// </summary>
        public void SetStartAt(int nStartAt)
        {
            ClearBits((uint)State.StartAtThree);
            ClearBits((uint)State.StartAtFour);

            switch (nStartAt)
            {
                case 3:
                    SetBits(State.StartAtThree);
                    break;

                case 4:
                    SetBits(State.StartAtFour);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// StartAtFour is tested first, so a raw word from SetState with both bits set reports 4.
        /// With neither bit set it reports 2.
        /// </summary>
        public int StartAt()
        {
            if (TestBits((uint)State.StartAtFour) != 0)
            {
                return 4;
            }

            if (TestBits((uint)State.StartAtThree) != 0)
            {
                return 3;
            }

            return 2;
        }

        /// <summary>
        /// Replaces the whole flag word with no precondition checks and no RecordClientEvent calls.
        /// The list RPCs use this path to apply state as received.
        /// </summary>
        public void SetState(uint state)
        {
            m_State = state;
        }

        public uint GetState()
        {
            return m_State;
        }

        public float GetTimer()
        {
            return m_Timer;
        }

        /// <summary>
        /// Update the respawn, ready, and map choice timers.  Returns true if state changed.
        /// </summary>
        /// <param name="fDeltaTime"></param>
        public bool UpdateTimer(float fDeltaTime)
        {
            // A timer of exactly zero means no countdown is running. Otherwise the timer is
            // reduced by the delta and clamped to zero when it runs out. Example: timer 0.5 with
            // delta 0.7 gives -0.2, which is clamped to 0. Then the first case that applies fires.
            // During a NextMapDecision it sets ReadyForNextMap, unless that is already set, in
            // which case it returns false. Otherwise an active respawn timer is cleared. Otherwise
            // a player who is not Ready becomes Ready.
            if (m_Timer != 0)
            {
                m_Timer = m_Timer - fDeltaTime;

                if (m_Timer <= 0.0f)
                {
                    m_Timer = 0.0f;
                    if (NextMapDecision() == true)
                    {
                        if (ReadyForNextMap() == false)
                        {
                            SetReadyForNextMap(true);
                            return true;
                        }
                    }
                    else if ( RespawnTimerActive() == true )
                    {
                        SetRespawnTimerActive(false);
                        return true;
                    }
                    else if (Ready() == false)
                    {
                        SetReady(true);
                        return true;
                    }
                }
            }

            return false;
        }

        //CombatHUD 마커 표시를 위해서 등록 처리 하였습니다.
        public int connId
        {
            get
            {
                return m_connectionId;
            }
        }

        /// <summary>
        /// Stays unassigned only when that value is passed in; the constructor always overwrites
        /// it.
        /// </summary>
        private NetworkViewID m_ViewID = NetworkViewID.unassigned;
        private uint m_State;
        /// <summary>
        /// The 30-second initializer is always replaced by the constructor's fTimer argument.
        /// </summary>
        private float m_Timer = 30.0f; //should never be seen on client.
    }

    /// <summary>
    /// Stays unassigned until OnNetworkUserReady fires after Start. Until then, the local-player
    /// branches in UpdatePlayerState only run for an entry whose view ID is also unassigned.
    /// </summary>
    private NetworkViewID m_LocalClientViewID;
    /// <summary>
    /// Time of the last PlayerTimersChangedEvent dispatch (or of the last list reset).
    /// UpdatePlayerState uses it to force a dispatch at least once a second.
    /// </summary>
    private float m_LastChangeTime;

    /// <summary>
    /// Entries keep the order in which they were added. GetAutobotStatus and GetDecepticonStatus
    /// index into that order.
    /// </summary>
    private List<PlayerStatus> m_Autobots;
    private List<PlayerStatus> m_Decepticons;

    /// <summary>
    /// The lists exist from construction, so RPCs that arrive before Start have somewhere to go.
    /// Start then empties them again.
    /// </summary>
    public GameModePlayerStatus()
    {
        m_Autobots = new List<PlayerStatus>();
        m_Decepticons = new List<PlayerStatus>();
        m_LocalClientViewID = NetworkViewID.unassigned;
    }

    /// <summary>
    /// Clears both lists and subscribes to OnNetworkUserReady so the local player's view ID can be
    /// learned once its network user exists.
    /// </summary>
    void Start()
    {
        m_Autobots.Clear();
        m_Decepticons.Clear();

        m_LastChangeTime = UnityEngine.Time.time;

        NetworkUserSingleton.OnNetworkUserReady += (networkUserComponent) =>
        {
            // Resolves the view ID of the NetworkUserClient above the user's object, the same form
            // used as the key in both lists.
            m_LocalClientViewID = GetNetworkUserViewID(networkUserComponent.gameObject);
        };
    }

    /// <summary>
    /// Client might have a reference to the player prefab's NetworkView for the view ID
    /// Status is updated based on a SetReady call so it will have the NetworkUser view ID
    /// Updated state is not found so need to convert from the player prefab view ID to the NetworkUserClient's network view ID
    /// Not localized for performance reasons but could be worth it if that changes
    /// </summary>
    /// <param name="a_viewID"></param>
    /// <returns></returns>
    private NetworkViewID GetNetworkUserViewID(NetworkViewID a_viewID)
    {
        // Follows the view's GameObject up to a parent NetworkUserClient and returns that object's
        // view ID. If any step finds nothing, it returns the input ID unchanged.
        NetworkView playerNetworkView = NetworkView.Find(a_viewID);
        if (playerNetworkView)
        {
            GameObject playerGameObject = playerNetworkView.gameObject;
            if (playerGameObject)
            {
                NetworkUserClient playerNetworkUserClient = playerGameObject.GetComponentInParents<NetworkUserClient>(true);
                if (playerNetworkUserClient)
                {
                    playerNetworkView = NetworkView.Get(playerNetworkUserClient.gameObject);
                    if (playerNetworkView)
                    {
                        return playerNetworkView.viewID;
                    }
                }
            }
        }

        //the above code path depends on the player prefab being instantiated by the NetworkUserClient as a child
        //otherwise return the original view ID
        return a_viewID;
    }

    /// <summary>
    /// An existing entry is updated in place (state and timer; the connection id stays), so an ID
    /// never appears twice and keeps its place in the list. A new ID is appended at the end. Every
    /// caller shown here passes connection id 0.
    /// </summary>
    private void AddTo(ref List<PlayerStatus> a_BotList, NetworkViewID viewID, uint state, float fTimer, int _connId = 0)
    {
        for (int k = 0; k < a_BotList.Count; k++)
        {
            if (a_BotList[k].ViewID() == viewID)
            {
                a_BotList[k].SetState(state);
                a_BotList[k].SetTimer(fTimer);

                Logger.Info<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus AddTo viewID already in bots list: " + viewID.ToString());


                return;
            }
        }

        PlayerStatus newPlayerStatus = new PlayerStatus(viewID, fTimer, _connId);
        newPlayerStatus.SetState(state);

        a_BotList.Add(newPlayerStatus);  
    }

    /// <summary>
    /// Removes the first entry with a matching ID. An ID that is not found is only logged.
    /// </summary>
    private void RemoveFrom(ref List<PlayerStatus> a_BotList, NetworkViewID viewID)
    {
        bool bFound = false;

        foreach (PlayerStatus playerStatus in a_BotList)
        {
            if ( playerStatus.ViewID() == viewID )
            {
                bFound = true;
                // The break right after Remove is required: continuing the foreach over a modified
                // List would throw on the next step.
                a_BotList.Remove(playerStatus);
                break;
            }
        }

        if ( bFound == false )
        {
            Logger.Info<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus RemoveFrom viewID not in bots list: " + viewID.ToString());
        }

    }

    /// <summary>
    /// Applies a server state word and timer to a matching entry, then compares the old and new
    /// values to raise events. An unknown ID is appended through AddTo with no events at all.
    /// </summary>
    private void UpdatePlayerState(ref List<PlayerStatus> a_BotList, NetworkViewID viewID, uint state, float fTimer)
    {
        bool b_logStateChangeRegardless = false;

        // Example: if the last dispatch was at 10.0 and Time.time is now 11.2, a timers-changed
        // event goes out even when nothing changed.
        if (Time.time > m_LastChangeTime + 1.0f)
        {
            b_logStateChangeRegardless = true; // Log state changes every second
        }

        foreach (PlayerStatus playerStatus in a_BotList)
        {
            if (playerStatus.ViewID() == viewID)
            {
                bool b_logThisStateChange = false;
                bool b_logThisPlayerTimerSet = false;
                // The previous buff and playing flags are captured before SetState overwrites the
                // word, so transitions can be detected afterwards.
                bool bPrevTeamBalanceBuff = playerStatus.TeamBalanceBuffApplied();
                bool bPrevPlaying = playerStatus.Playing();

                if (state != playerStatus.GetState())
                {
                    b_logThisStateChange = true;
                }

                if (fTimer != playerStatus.GetTimer())
                {
                    b_logThisPlayerTimerSet = true;
                }

                playerStatus.SetState(state);
                playerStatus.SetTimer(fTimer);

                // When the buff is lost, the local player gets a TeamBalanceStatusEvent. Any other
                // player gets a NetworkTeamBalanceStatusMessage carrying their proxy object, but
                // only if their NetworkView can be found. If it cannot, nothing is sent.
                if (bPrevTeamBalanceBuff == true && playerStatus.TeamBalanceBuffApplied() == false)
                {
                    if (m_LocalClientViewID == viewID)
                    {
                        TeamBalanceStatusEvent teamBalanceStatusEvent = new TeamBalanceStatusEvent();

                        teamBalanceStatusEvent.m_HasBuff = false;

                        EventDispatcher.instance.DispatchEvent(teamBalanceStatusEvent, true);
                    }
                    else
                    {
                        NetworkView networkView = NetworkView.Find(playerStatus.ViewID());
                        if (networkView != null)
                        {
                            NetworkTeamBalanceStatusMessage networkTeamBalanceStatusEvent = new NetworkTeamBalanceStatusMessage();

                            networkTeamBalanceStatusEvent.m_ProxyObject = networkView.gameObject;
                            networkTeamBalanceStatusEvent.m_HasBuff = false;

                            EventDispatcher.instance.DispatchEvent(networkTeamBalanceStatusEvent, true);
                        }
                    }
                }
                else if (bPrevTeamBalanceBuff == false && playerStatus.TeamBalanceBuffApplied() == true)
                {
                    if (m_LocalClientViewID == viewID)
                    {
                        TeamBalanceStatusEvent teamBalanceStatusEvent = new TeamBalanceStatusEvent();

                        teamBalanceStatusEvent.m_HasBuff = true;

                        EventDispatcher.instance.DispatchEvent(teamBalanceStatusEvent, true);
                    }
                    else
                    {
                        NetworkView networkView = NetworkView.Find(playerStatus.ViewID());
                        if (networkView != null)
                        {
                            NetworkTeamBalanceStatusMessage networkTeamBalanceStatusEvent = new NetworkTeamBalanceStatusMessage();

                            networkTeamBalanceStatusEvent.m_ProxyObject = networkView.gameObject;
                            networkTeamBalanceStatusEvent.m_HasBuff = true;

                            EventDispatcher.instance.DispatchEvent(networkTeamBalanceStatusEvent, true);
                        }
                    }
                }

                // Dispatches when the one-second throttle has expired, when the state word
                // changed, or when the local player's own timer changed. A timer change for
                // another player alone does not trigger it.
                if ( b_logStateChangeRegardless == true || b_logThisStateChange == true || 
                     ( m_LocalClientViewID == viewID && b_logThisPlayerTimerSet == true ) )
                {
                    PlayerTimersChangedEvent somebodySetTimerEvent = new PlayerTimersChangedEvent();

                    EventDispatcher.instance.DispatchEvent(somebodySetTimerEvent, true);

                    m_LastChangeTime = Time.time;
                }

                // Counts as in the hangar if any origin flag is set or if the hangar UI scene is
                // open, even when the flags say otherwise.
                bool bIsInHangar = (playerStatus.InHangarFromPlaying() || playerStatus.InHangarFromReady() || playerStatus.InHangarFromWaiting()) || TUUIRoot.instance.IsSceneOpened("UIHangar", true);

                // For the local player, a changed state or timer opens the waiting screen if the
                // player is fully loaded, not playing, not in the hangar and the screen is not
                // already open.
                if (m_LocalClientViewID == viewID) // For the local client.
                {
                    if (b_logThisStateChange || b_logThisPlayerTimerSet)
                    {
                        if (playerStatus.Playing() == false)
                        {
                            if (playerStatus.FullyLoaded() == true)
                            {
                                if (bIsInHangar == false)
                                {
                                    if ( !TUUIRoot.instance.IsSceneOpened("UIPlayerWaiting", true) )
                                        IGameUI.OpenPlayerWaiting();
                                }
                            }
                        }
                    }
                }

                // Closes the waiting screen when the local player's state changes from not playing
                // to playing.
                if ( b_logThisStateChange && !bPrevPlaying && (m_LocalClientViewID == viewID && playerStatus.Playing()) )
                {
                    EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPlayerWaiting", false), true);
                }

                // being in hangar will cause losing of lock on game mode; hence waiting screen should be closed.
                if (TUUIRoot.instance.IsSceneOpened("UIPlayerWaiting", true) && m_LocalClientViewID == viewID && (playerStatus.Playing()))
                {
                    EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPlayerWaiting", false), true);
                }
                // Returning here prevents the AddTo below, which should only run when no entry
                // matched.
                return;
            }
        }

        AddTo( ref a_BotList, viewID, state, fTimer);
    }

    /// <summary>
    /// Only checks membership in the given list; the named RPC is sent to the server with no
    /// arguments. Returns false, with nothing sent, when the ID is absent.
    /// </summary>
    private bool SendChange(ref List<PlayerStatus> a_BotList, NetworkViewID viewID, string command)
    {
        foreach (PlayerStatus playerStatus in a_BotList)
        {           
            if (playerStatus.ViewID() == viewID)
            {
                networkView.RPC(command, RPCMode.Server);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first entry with a matching ID, or null if there is none.
    /// </summary>
    private PlayerStatus GetPlayerStatus(ref List<PlayerStatus> a_BotList, NetworkViewID viewID)
    {
        foreach (PlayerStatus playerStatus in a_BotList)
        {
            if ( playerStatus.ViewID() == viewID )
            {
                return playerStatus;
            }
        }

        return null;
    }

    /// <summary>
    /// Only an index of Count or more is caught, with a log and null. A negative index goes
    /// straight to the List indexer, which throws ArgumentOutOfRangeException.
    /// </summary>
    private PlayerStatus GetPlayerStatus(ref List<PlayerStatus> a_BotList, int index)
    {
        if (index >= a_BotList.Count)
        {
            Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus GetPlayerStatus index: " + index.ToString() + " greater than bots count: " + a_BotList.Count.ToString());
            return null;
        }

        return a_BotList[index];
    }
   
    /// <summary>
    /// Empties both lists and resets the throttle time, so the next UpdatePlayerState only
    /// dispatches once a second has passed or something changed.
    /// </summary>
    [RPC]
    public void PlayerStatusSetup()
    {
        m_Autobots.Clear();
        m_Decepticons.Clear();
        m_LastChangeTime = Time.time;
    }

    /// <summary>
    /// Adds a joining player with the state and timer supplied. If the ID is already present, that
    /// entry's values are overwritten in place.
    /// </summary>
    [RPC]
    private void AddToAutobots(NetworkViewID viewID, uint state, float fTimer)
    {
        AddTo(ref m_Autobots, viewID, state, fTimer, 0);
    }

    /// <summary>
    /// Same rule as AddPreExistingDecepticons: a known ID is ignored entirely. A new one is
    /// appended with state 0 and timer 0, so it has no flags and no countdown.
    /// </summary>
    [RPC] 
    private void AddPreExistingAutobots(NetworkViewID viewID)
    {
        foreach ( PlayerStatus playerStatus in m_Autobots )
        {
            if ( playerStatus.ViewID() == viewID )
            {
                return;
            }
        }

        AddTo(ref m_Autobots, viewID, 0, 0.0f, 0);
    }

    [RPC]
    private void AddToDecepticons(NetworkViewID viewID, uint state, float fTimer)
    {
        AddTo(ref m_Decepticons, viewID, state, fTimer, 0);
    }

    /// <summary>
    /// If a player is already present, ignore this RPC
    /// joining players will use AddTo[Autobots/Decepticons] and not this function 
    /// this function is meant to allow the server and local client to be in sync re players on the team at scene entry
    /// adding new players in the middle of the match from this entry point  would reshuffle the player order (and positions on scoreboard)
    /// </summary>
    /// <param name="viewID"></param>
    [RPC]
    private void AddPreExistingDecepticons(NetworkViewID viewID)
    {
        foreach (PlayerStatus playerStatus in m_Decepticons)
        {
            if (playerStatus.ViewID() == viewID)
            {
                return;
            }
        }

        AddTo(ref m_Decepticons, viewID, 0, 0.0f, 0);
    }

    [RPC]
    private void RemoveFromAutobots(NetworkViewID viewID)
    {
        RemoveFrom(ref m_Autobots, viewID);
    }

    [RPC]
    private void RemoveFromDecepticons(NetworkViewID viewID)
    {
        RemoveFrom(ref m_Decepticons, viewID);
    }

    /// <summary>
    /// Routes a state update for the Autobot list; an unknown ID is appended there.
    /// </summary>
    [RPC]
    private void AutobotPlayerState(NetworkViewID viewID, uint state, float fTimer)
    {
        UpdatePlayerState(ref m_Autobots, viewID, state, fTimer);
    }

    [RPC]
    private void DecepticonPlayerState(NetworkViewID viewID, uint state, float fTimer)
    {
        UpdatePlayerState(ref m_Decepticons, viewID, state, fTimer);
    }

    /// <summary>
    /// Every matching entry is updated, with no early exit. Unlike the state RPCs, an unknown ID is
    /// ignored and not added.
    /// </summary>
    [RPC]
    private void AutobotPlayerHangarState(NetworkViewID viewID, bool bIsInHangarState)
    {
        for (int i = 0; i < m_Autobots.Count; ++i)
        {
            if (m_Autobots[i].ViewID() == viewID)
            {
                m_Autobots[i].SetInHangar(bIsInHangarState);
            }
        }
    }

    [RPC]
    private void DecepticonPlayerHangarState(NetworkViewID viewID, bool bIsInHangarState)
    {
        for (int i = 0; i < m_Decepticons.Count; ++i)
        {
            if (m_Decepticons[i].ViewID() == viewID)
            {
                m_Decepticons[i].SetInHangar(bIsInHangarState);
            }
        }
    }



    /// <summary>
    /// An unassigned ID is rejected with an error. The Autobot list is tried before the Decepticon
    /// one, and an ID found in neither list is dropped without any log.
    /// </summary>
    public void SetReady(NetworkViewID a_viewID)
    {
        if (a_viewID == NetworkViewID.unassigned)
        {
            Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus SetReady viewID is unassigned");
            return;
        }

        if (SendChange(ref m_Autobots, a_viewID, "AutobotReady") == true)
        {
            return;
        }

        if (SendChange(ref m_Decepticons, a_viewID, "DecepticonReady") == true)
        {
            return;
        }
    }

    /// <summary>
    /// Converts the object to its NetworkUserClient view ID before sending. If no NetworkView is
    /// found, the ID is unassigned and gets rejected.
    /// </summary>
    public void SetReady(GameObject a_viewID) 
    {
        SetReady(GetNetworkUserViewID(a_viewID));
    }

    /// <summary>
    /// Same lookup order and rejection rules as SetReady, but sends the ready-timer RPC names.
    /// </summary>
    public void StartReadyTimer(NetworkViewID a_viewID)
    {
        if (a_viewID == NetworkViewID.unassigned)
        {
            Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus SetReady viewID is unassigned");
            return;
        }

        if (SendChange(ref m_Autobots, a_viewID, "AutobotStartReadyTimer") == true)
        {
            return;
        }

        if (SendChange(ref m_Decepticons, a_viewID, "DecepticonStartReadyTimer") == true)
        {
            return;
        }
    }

    public void StartReadyTimer(GameObject a_viewID) 
    {
        StartReadyTimer(GetNetworkUserViewID(a_viewID));
    }


    /// <summary>
    /// Requests a 4v4 wait for the player, using the same lookup and rejection rules as SetReady.
    /// </summary>
    public void SetWaitFor4v4(NetworkViewID a_viewID)
    {
        if (a_viewID == NetworkViewID.unassigned)
        {
            Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus SetWaitFor4v4 viewID is unassigned");
            return;
        }

        if (SendChange(ref m_Autobots, a_viewID, "AutobotWaitFor4v4") == true)
        {
            return;
        }

        if (SendChange(ref m_Decepticons, a_viewID, "DecepticonWaitFor4v4") == true)
        {
            return;
        }
    }

    public void SetWaitFor4v4(GameObject a_viewID) 
    {
        SetWaitFor4v4(GetNetworkUserViewID(a_viewID));
    }


    /// <summary>
    /// Requests a 3v3 wait for the player, using the same lookup and rejection rules as SetReady.
    /// </summary>
    public void SetWaitFor3v3(NetworkViewID a_viewID)
    {
        if (a_viewID == NetworkViewID.unassigned)
        {
            Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus SetWaitFor3v3 viewID is unassigned");
            return;
        }

        if (SendChange(ref m_Autobots, a_viewID, "AutobotWaitFor3v3") == true)
        {
            return;
        }

        if (SendChange(ref m_Decepticons, a_viewID, "DecepticonWaitFor3v3") == true)
        {
            return;
        }
    }

    public void SetWaitFor3v3(GameObject a_viewID)
    {
        SetWaitFor3v3(GetNetworkUserViewID(a_viewID));
    }

    /// <summary>
    /// Unassigned IDs give null with an Info log. Otherwise the Autobot list is searched first,
    /// then the Decepticon list.
    /// </summary>
    public PlayerStatus GetPlayerStatus(NetworkViewID viewID)
    {
        if (viewID == uLink.NetworkViewID.unassigned)
        {
            Logger.Info<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus GetPlayerStatus viewID is unassigned");
            return null;
        }

        PlayerStatus playerStatus = GetPlayerStatus(ref m_Autobots, viewID);

        if (playerStatus == null)
        {
            playerStatus = GetPlayerStatus(ref m_Decepticons, viewID);
        }

        return playerStatus;
    }

    /// <summary>
    /// Returns the list size for either faction; any other faction value gives 0.
    /// </summary>
    public int GetTotalPlayers(Faction f)
    {
        switch (f)
        {
            case Faction.AUTOBOT:
                return m_Autobots.Count;
            case Faction.DECEPTICON:
                return m_Decepticons.Count;
            default:
                return 0;
        }
    }

    /// <summary>
    /// number ready or playing - playing means they were ready before the match started
    /// not counting NextMapReady vs. memory heuristic would keep the map chooser open becasue of disconnects
    /// </summary>
    /// <returns></returns>
    public int GetNumberReadyForNextMatch(Faction f)
    {
        // Example: Autobots with flags {ReadyForNextMap}, {Playing} and {NextMapDecision} give 2.
        // Any faction value other than the two shown gives 0.
        int numberReady = 0;

        switch (f)
        {
            case Faction.AUTOBOT:
                for (int i = 0; i < m_Autobots.Count; ++i)
                {
                    if ( m_Autobots[i].ReadyForNextMap() || m_Autobots[i].Playing() )
                    {
                        ++numberReady;
                    }
                }
                break;

            case Faction.DECEPTICON:
                for (int i = 0; i < m_Decepticons.Count; ++i)
                {
                    if (m_Decepticons[i].ReadyForNextMap() || m_Decepticons[i].Playing())
                    {
                        ++numberReady;
                    }
                }
                break;

            default:
                break;
        }

        return numberReady;
    }


    /// <summary>
    /// the team has a number of seconds to recover between matches
    /// until they can't create extra large or extra small (e.g. 3v3, 4v4) matches or launch a new match immediately
    /// </summary>
    /// <returns></returns>
    public float GetTeamTimer()
    {
        // Max over an empty sequence would throw, so an empty or null list contributes 0. Example:
        // Autobot timers 5 and 12 with a Decepticon timer of 8 give 12.
        float max1 = (m_Autobots != null && m_Autobots.Count >= 1) 
            ? (from a in m_Autobots select a.GetTimer()).Max<float>() : 0.0f;

        float max2 = (m_Decepticons != null && m_Decepticons.Count >= 1) 
            ? (from a in m_Decepticons select a.GetTimer()).Max<float>() : 0.0f;

        return Mathf.Max( max1, max2 );
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public PlayerStatus GetPlayerStatus(GameObject player)
    {
        // A destroyed or null object gives null without logging. Otherwise it looks up by the
        // resolved NetworkUserClient view ID.
        if (player)
        {
            NetworkViewID viewID = GetNetworkUserViewID(player);
            return GetPlayerStatus(viewID);
        }

        return null;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public PlayerStatus GetAutobotStatus(int index)
    {
        // Index into insertion order; out-of-range handling is that of the private index overload.
        return GetPlayerStatus(ref m_Autobots , index);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public PlayerStatus GetDecepticonStatus(int index)
    {
        return GetPlayerStatus(ref m_Decepticons, index);
    }

    /// <summary>
    /// Unlike the other request methods, an unassigned ID is logged at Info level rather than as an
    /// error.
    /// </summary>
    public void StartPlayerNextMapTimer(NetworkViewID viewID)
    {
        if (viewID == uLink.NetworkViewID.unassigned)
        {
            Logger.Info<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus StartPlayerNextMapTimer viewID is unassigned");
            return;
        }

        if ( SendChange(ref m_Autobots, viewID, "AutobotNextMapTimer") == true)
        {
            return;
        }

        if (SendChange(ref m_Decepticons, viewID, "DecepticonNextMapTimer") == true)
        {
            return;
        }
    }

    public void StartPlayerNextMapTimer(GameObject a_player)
    {
        // A null object is ignored with no log.
        if (a_player)
        {
            StartPlayerNextMapTimer(GetNetworkUserViewID(a_player));
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="player"></param>
    /// <param name="bInHangar"></param>
    public void SetPlayerInHangar(GameObject player, bool bInHangar)
    {
        // A missing object only raises a warning, but an unresolvable view ID is logged as an
        // error together with the object's name.
        if (!player)
        {
            Logger.Warning<GameLog>(GameLog.MANAGERS, "player GameObject provided to SetPlayerInHangar is null");
            return;
        }

        NetworkViewID viewID = GetNetworkUserViewID(player);
        if (viewID == NetworkViewID.unassigned)
        {
            Logger.Error<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus SetPlayerInHangar viewID is unassigned " + player.name);
            return;
        }

        string cmdName = String.Empty;
        if( bInHangar )
            cmdName = "EnterHangar";
        else
            cmdName = "LeaveHangar";

        // The RPC name is built from the faction prefix and the command, for example "Autobot" +
        // "EnterHangar" gives "AutobotEnterHangar".
        if (SendChange(ref m_Autobots, viewID, "Autobot" + cmdName) == true)
        {
            return;
        }

        if (SendChange(ref m_Decepticons, viewID,  "Decepticon" + cmdName) == true)
        {
            return;
        }
    }

    /// <summary>
    /// The out index is always set to 0. A null object, or one with no NetworkView of its own,
    /// gives unassigned. Otherwise the view ID is converted to its NetworkUserClient's ID.
    /// </summary>
    private NetworkViewID GetNetworkUserViewID(GameObject a_Player, out int index)
    {
        index = 0;

        if (a_Player == null)
        {
            return NetworkViewID.unassigned;
        }

        NetworkView playerNetworkView = NetworkView.Get(a_Player);
        if (playerNetworkView)
        {
            return GetNetworkUserViewID(playerNetworkView.viewID);
        }

        return NetworkViewID.unassigned;
    }

    /// <summary>
    /// Discards the index of the two-argument overload.
    /// </summary>
    private NetworkViewID GetNetworkUserViewID(GameObject a_player)
    {
        int temp = 0;
        return GetNetworkUserViewID(a_player, out temp);
    }

    /// <summary>
    /// Returns true when the ID cannot be resolved, when the player is in neither list (with a
    /// warning), or when the entry is not Playing. Only a listed player who is Playing gets false.
    /// </summary>
    public bool IsPlayerBlocked(GameObject player) {
        
        // issue: this an early call from UIWeaponSelection
        // Assert:0 at unet.cs line 211 DistributedNetworking.cs line 0 
        NetworkViewID viewID = GetNetworkUserViewID(player);

        if (viewID != NetworkViewID.unassigned)
        {
            for (int i = 0; i < m_Autobots.Count; ++i)
            {
                if (m_Autobots[i].ViewID() == viewID)
                {
                    if (m_Autobots[i].Playing() == false)
                    {
                        return true;
                    }
                    return false;
                }
            }

            for (int i = 0; i < m_Decepticons.Count; ++i)
            {
                if (m_Decepticons[i].ViewID() == viewID)
                {
                    if (m_Decepticons[i].Playing() == false)
                    {
                        return true;
                    }
                    return false;
                }
            }

            Logger.Warning<GameLog>(GameLog.MANAGERS, "GameModePlayerStatus IsPlayerBlocked player: " + player.ToString() + " not found in autobot or deception lists");
        }

        return true;
    }

    public bool IsPlayerInLists(GameObject player){
        return IsPlayerInLists(GetNetworkUserViewID(player));
    }

    /// <summary>
    /// An unassigned ID always gives false. Otherwise it checks Autobots and then Decepticons for
    /// any match.
    /// </summary>
    public bool IsPlayerInLists(NetworkViewID viewID) {
        if (viewID != NetworkViewID.unassigned)
        {
            for (int i = 0; i < m_Autobots.Count; ++i)
            {
                if (m_Autobots[i].ViewID() == viewID)
                {
                    return true;
                }
            }

            for (int i = 0; i < m_Decepticons.Count; ++i)
            {
                if (m_Decepticons[i].ViewID() == viewID)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
