/*
 * Shows vote prompts on the client when the server starts a guest bot or surrender vote. StartVote
 * filters out players of the other faction and guest bot players, then dispatches a toast event
 * that carries the options and key bindings. StartVotePlayerJoined targets one player; if the
 * local network user is not ready yet, the vote is parked in a single PendingVote slot. Update
 * counts that slot down and replays it once the player is fully loaded. SendVote returns the
 * choice to the server, and the remaining RPCs only forward server results to subscribers of the
 * public events.
 */
using Assets.Scripts.Game.Events.Systems;
using System;
using Logging;
using WelreLia;
using UnityEngine;

public class GameModeVoteSystem : uLink.MonoBehaviour
{
    /// <summary>
    /// Returns before building any toast when the faction filter, the guest bot override or the
    /// local guest bot check rejects this player.
    /// </summary>
    [RPC]
    private void StartVote(Bot id, VoteType type, float fDuration, Faction faction, string playerName, int votesNeeded)
    {
        //If the team is unknown end we have a shared vote for both factions
        if (faction != Faction.UNKNOWN)
        {
            // A vote for a specific faction is ignored by clients whose own faction differs;
            // UNKNOWN skips this check so both teams see it.
            if (faction != RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true))
            {
                return;
            }
        }
        // GuestBotManagerClient sets this override when the local player is assigned the guest
        // bot, so that player sees no further votes.
        if(IGameUI.GetGuestBotOverride())
        {
            return;
        }

        uLink.NetworkView selfView = uLink.NetworkView.Get(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject);
        if (selfView)
        {
            PlayerInterface playerInterface = selfView.gameObject.GetComponentInChildren<PlayerInterface>();
            // A player whose own bot data marks it as a guest bot also gets no prompt.
            if (playerInterface != null && playerInterface.GetBotData().m_IsGuestBot)
            {
                return;
            }
        }
        

        TUUIToastPopUpVoteData voteToast = new TUUIToastPopUpVoteData();
        // The countdown truncates, e.g. 7.9 seconds shows as 7.
        voteToast.countdownSeconds = (int)fDuration;
        voteToast.botID = id;
        voteToast.voteSystem = this;
        voteToast.voteStarterName = playerName;
        voteToast.votesNeeded = votesNeeded;

        switch (type)
        {
            case (VoteType.GuestBot):
                voteToast.toastType = TUUIToastPopUp.ToastType.Vote;
                voteToast.header = TextID.GuestBotVoteHeading;
                voteToast.title = TextID.GuestBotVoteWarriorOnline;
                voteToast.description = TextID.GuestBotVoteSubheading;
                // options and keys are parallel arrays: option i is chosen with key i, so Y picks
                // the first text here.
                voteToast.options = new[] { TextID.GuestBotVoteYes, TextID.GuestBotVoteMaybe, TextID.GuestBotVoteNo };
                voteToast.keys = new[] { KeyCode.Y, KeyCode.M, KeyCode.N };
                break;
            case (VoteType.Surrender):
                voteToast.toastType = TUUIToastPopUp.ToastType.SurrenderVote;
                voteToast.header = TextID.GuestBotVoteHeading;
                voteToast.title = TextID.GuestBotVoteWarriorOnline;
                voteToast.description = TextID.GuestBotVoteSubheading;
                // The surrender vote reuses the guest bot header texts but offers two options, in
                // no/yes order with matching N/Y keys.
                voteToast.options = new[] { TextID.GuestBotVoteNo, TextID.GuestBotVoteYes };
                voteToast.keys = new[] { KeyCode.N, KeyCode.Y };
                break;
            default:
                // An unrecognised type logs an error and shows nothing.
                Logger.Error(GameLog.GAME, "GameModeVoteSystem StartVote invalid type passed: " + type.ToString());
                return;
        }
        

        voteToast.overrideAny = true;
        EventDispatcher.instance.DispatchEvent(voteToast, true);
    }

    /// <summary>
    /// Holds every argument of a deferred StartVotePlayerJoined call so that the call can be
    /// replayed later from Update.
    /// </summary>
    public class PendingVote
    {
        public uLink.NetworkViewID m_ViewID;
        public WelreLia.Bot m_BotID;
        public VoteType m_Type;
        public float m_Duration;
        public Faction m_Faction;
        public string m_PlayerName;
        public int m_VotesNeeded;



        public PendingVote(uLink.NetworkViewID viewID, WelreLia.Bot botID, VoteType type, float fDuration, Faction faction, string playerName, int votesNeeded)
        {
            m_ViewID = viewID;
            m_BotID = botID;
            m_Type = type;
            m_Duration = fDuration;
            m_Faction = faction;
            m_PlayerName = playerName;
            m_VotesNeeded = votesNeeded;
        }
    }

    /// <summary>
    /// There is one slot, so a second deferred vote overwrites the first.
    /// </summary>
    private PendingVote m_PendingVote = null;

    void Update()
    {
        if (m_PendingVote != null)
        {
            // The duration counts down in place, so the replayed vote gets only the time left,
            // e.g. 30 seconds after 4.5 seconds becomes 25.5, shown as 25.
            m_PendingVote.m_Duration -= Time.deltaTime;
            if (m_PendingVote.m_Duration < 0)
            {
                // A vote that expires before the player is ready is dropped without ever being
                // shown.
                m_PendingVote = null;
            }

            if (m_PendingVote != null && RegistrySingleton<NetworkUserSingleton>.instance != null && RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser != null)
            {
                uLink.NetworkView selfView = uLink.NetworkView.Get(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject);
                if (selfView != null && GameModeManagerClient.Get().PlayerStatus != null)
                {
                    //Determine if player data is loaded
                    GameModePlayerStatus.PlayerStatus playerStatus = GameModeManagerClient.Get().PlayerStatus.GetPlayerStatus(selfView.viewID);
                    // Once the player is fully loaded, the slot is cleared whether or not the vote
                    // matched, so it is tried only once.
                    if (playerStatus != null && playerStatus.FullyLoaded())
                    {
                        // Only the player the vote was addressed to gets the toast.
                        if (selfView.viewID == m_PendingVote.m_ViewID)
                        {
                            StartVote(m_PendingVote.m_BotID, m_PendingVote.m_Type, m_PendingVote.m_Duration, m_PendingVote.m_Faction, m_PendingVote.m_PlayerName, m_PendingVote.m_VotesNeeded);
                        }

                        m_PendingVote = null;
                    }
                }
            }
        }
    }

    [RPC]
    private void StartVotePlayerJoined(uLink.NetworkViewID viewID, Bot id, VoteType type, float fDuration, Faction faction, string playerName, int votesNeeded)
    {
        if (RegistrySingleton<NetworkUserSingleton>.instance == null)
        {
            Logger.Warning(GameLog.GAME, "GameModeVoteSystem StartVotePlayerJoined NetworkUserSingleton.instance is null");
            // With the network user not available yet, the view IDs cannot be compared, so the
            // vote is stored for Update to check later.
            m_PendingVote = new PendingVote(viewID, id, type, fDuration, faction, playerName, votesNeeded);
        }
        else if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser == null)
        {
            Logger.Warning(GameLog.GAME, "GameModeVoteSystem StartVotePlayerJoined NetworkUserSingleton.instance.OwnerNetworkUser is null");
            m_PendingVote = new PendingVote(viewID, id, type, fDuration, faction, playerName, votesNeeded);
        }
        else
        {
            uLink.NetworkView selfView = uLink.NetworkView.Get(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject);
            // When the user is available, a vote for another view is discarded rather than stored.
            if (selfView != null && selfView.viewID == viewID)
            {
                StartVote(id, type, fDuration, faction, playerName, votesNeeded);
            }
        }
    }

    public void SendVote(Bot id, int value)
    {
        // The choice goes to the server first, then the Vote toast is hidden locally without
        // waiting for any reply.
        base.networkView.RPC("VoteMade", uLink.RPCMode.Server, id, value);
        HideToastEvent voteToast = new HideToastEvent();
        voteToast.overrideAny = true;
        voteToast.toastType = TUUIToastPopUp.ToastType.Vote;
        EventDispatcher.instance.DispatchEvent(voteToast, true);
    }

    public enum VoteType
    {
        GuestBot,
        Surrender,
    }

    /// <summary>
    /// Raised from the server RPCs below; each one checks for subscribers before invoking.
    /// </summary>
    public event Action<bool> OnSurrenderVoteRecieved;
    public event Action<bool> OnSurrenderVoteFinished;
    public event Action<int> OnUserRemoved;

    [RPC]
    private void SurrenderVoteReceived(bool vote)
    {
        if (OnSurrenderVoteRecieved != null)
        {
            OnSurrenderVoteRecieved(vote);
        }
    }

    [RPC]
    private void SurrenderVoteFinished(bool vote)
    {
        if (OnSurrenderVoteFinished != null)
        {
            OnSurrenderVoteFinished(vote);
        }
    }

    [RPC]
    private void UserRemovedFromVote(int viewID)
    {
        if (OnUserRemoved != null)
        {
            OnUserRemoved(viewID);
        }
    }
}
