/*
 * Tracks raid state on the client from server RPCs and drives the raid notifications. RaidStarted
 * records the attackers, shows a start message to the local player and marks the raid active.
 * OnPlayerJoined repeats that message for a joining local player who has not yet seen it.
 * RaidEnded clears the state, shows the end message, resets the objective and raises
 * RaidWarning(false). Init must run before any message is shown, since it supplies the message
 * tables.
 */
using System;
using UnityEngine;
using uLink;
using talneria;

public class RaidDispatcher : uLink.MonoBehaviour
{
    /// <summary>
    /// Raised with true when a start message is shown for a qualifying raid and with false when a
    /// raid ends with an owner network user present; RaidSirenComponent listens to it.
    /// </summary>
    public delegate void RaidWarningEventHandler(bool on);
    public static event RaidWarningEventHandler RaidWarning;

    /// <summary>
    /// UNKNOWN means no raid is running; OnPlayerJoined and GetRaidAttackers rely on this.
    /// </summary>
    private Faction currentRaidAttackers = Faction.UNKNOWN;
    /// <summary>
    /// Local Time.time at which the raid ends, -1 until a sync arrives.
    /// </summary>
    private float raidEndTime = -1;
    private bool m_isRaidActive;

    /// <summary>
    /// One table per receiving faction, each holding start and end texts for a raid on either base.
    /// </summary>
    [Serializable]
    public class MessageTable
    {
        [Serializable]
        public class Messages
        {
            public TextID raidStart;
            public TextID raidEnd;
        }

        public Messages raidOnAutobotBase;
        public Messages raidOnDecepticonBase;
    }

    private MessageTable messagesToAutobots;
    private MessageTable messagesToDecepticons;

    /// <summary>
    /// Stops OnPlayerJoined from repeating the start message; set when a message is shown and
    /// cleared when the raid ends.
    /// </summary>
    private bool m_seenRaidStartMessage;

    public bool IsRaidActive()
    {
        return m_isRaidActive;
    }

    public void Init(GameModeManager gameModeManager, IGameMode globals)
    {
        messagesToAutobots = globals.raidDispatcherMessagesToAutobots;
        messagesToDecepticons = globals.raidDispatcherMessagesToDecepticons;
    }

    /// <summary>
    /// The message is shown only when the client has an owner network user, but the raid becomes
    /// active either way.
    /// </summary>
    [RPC]
    private void RaidStarted(Faction attackers)
    {
        currentRaidAttackers = attackers;

        NetworkUserClient networkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (networkUser)
        {
            GameObject localPlayer = networkUser.gameObject.FindChildGameObjectByTag("Player", true);
            ShowRaidStartMessage(localPlayer, attackers);
        }
        m_isRaidActive = true;
    }
    [RPC]
    private void OnPlayerJoined(uLink.NetworkViewID netPlayer)
    {
        if (currentRaidAttackers != Faction.UNKNOWN)
        {
            GameObject player = uLink.NetworkView.Find(netPlayer).gameObject;

            NetworkUserClient networkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
            GameObject localPlayer = networkUser.gameObject.FindChildGameObjectByTag("Player", true);

            // Only the joining player's own client shows the message, and only if it has not
            // already been shown for this raid.
            if (player == localPlayer && !m_seenRaidStartMessage)
            {
                ShowRaidStartMessage(player, currentRaidAttackers);
            }
        }
    }

    private void ShowRaidStartMessage(GameObject player, Faction attackers)
    {
        // With the hangar open nothing is shown and m_seenRaidStartMessage stays false, so a later
        // join call can still show the message.
        if (IGameUI.IsHangarOpen()) return;

        GameModeManager gm = GameModeManager.Get();
        // The warning fires when the attackers are the current attacking faction or are not the
        // faction the game mode allows.
        if(FactionUtils.GetAttackingFaction() == attackers || gm.GameMode.allowedFaction != attackers)
        {
            RaidWarning(true);
        }

        // Any player faction other than AUTOBOT reads the decepticon-audience table.
        Faction playerFaction = FactionProvider.GetFaction(player, true);
        MessageTable messageTable;
        if (playerFaction == Faction.AUTOBOT)
        {
            messageTable = messagesToAutobots;
        }
        else
        {
            messageTable = messagesToDecepticons;
        }

        TextID messageId;
        // The base in the message is the opposite of the attackers: AUTOBOT attackers read the
        // decepticon-base text, and any other value reads the autobot-base text.
        if (currentRaidAttackers == Faction.AUTOBOT)
        {
            messageId = messageTable.raidOnDecepticonBase.raidStart;
        }
        else
        {
            messageId = messageTable.raidOnAutobotBase.raidStart;
        }

        IGameUI.PrimaryNotification(messageId, true, 5, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);

        // Sets one of two objective ids to 1 depending on the attackers; RaidEnded sets the same
        // id back to 0.
        if (currentRaidAttackers == Faction.DECEPTICON)
        {
            Objectives.SetObjective(813301763, 1);
        }
        else
        {
            Objectives.SetObjective(813301764, 1);
        }

        m_seenRaidStartMessage = true;
    }

    [RPC]
    private void RaidEnded(Faction attackers)
    {
        m_seenRaidStartMessage = false;
        currentRaidAttackers = Faction.UNKNOWN;

        NetworkUserClient networkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        // The raid is marked inactive before the owner check, so it clears even when no message
        // can be shown.
        m_isRaidActive = false;
        if (networkUser)
        {
            GameObject localPlayer = networkUser.gameObject.FindChildGameObjectByTag("Player", true);
            Faction playerFaction = FactionProvider.GetFaction(localPlayer, true);
            MessageTable messageTable;
            if (playerFaction == Faction.AUTOBOT)
            {
                messageTable = messagesToAutobots;
            }
            else
            {
                messageTable = messagesToDecepticons;
            }

            TextID messageId;
            if (attackers == Faction.AUTOBOT)
            {
                messageId = messageTable.raidOnDecepticonBase.raidEnd;
            }
            else
            {
                messageId = messageTable.raidOnAutobotBase.raidEnd;
            }

            if (attackers == Faction.DECEPTICON)
            {
                Objectives.SetObjective(813301763, 0);
            }
            else
            {
                Objectives.SetObjective(813301764, 0);
            }

            IGameUI.PrimaryNotification(messageId, true, 5, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);
            RaidWarning(false);
        }
    }

    [RPC]
    private void SyncRaidRemainingTime(float remaining)
    {
        raidEndTime = Time.time + remaining;
    }

    /// <summary>
    /// Negative once the end time has passed; before any sync it works from -1, so at Time.time 10
    /// it gives -11 seconds.
    /// </summary>
    public TimeSpan GetRaidTimeRemanining()
    {
        return TimeSpan.FromSeconds(raidEndTime - Time.time);
    }

    public Faction GetRaidAttackers()
    {
        return currentRaidAttackers;
    }
}
