/*
 * Builds the on-screen kill feed. Death events and generic log events become KillLogItem records
 * in a queue. A coroutine takes at most one record off the queue every 0.4 seconds and spawns a
 * TUUIKillLogInstance entry under this object. Before each spawn every existing entry is moved
 * down one slot, so the newest entry sits at the top and older ones shift and fade as their slot
 * grows. Listeners are added in Start and removed in OnDestroy, while the draining coroutine
 * follows OnEnable and OnDisable.
 */
using Assets.Scripts.Game.Events.Notifications;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TUUIKillLog : MonoBehaviour
{
    /// <summary>
    /// Plain record of one feed line. Each name is paired with the local player's faction and the
    /// named object's own faction; TUUIKillLogInstance compares the two to pick ally, enemy or
    /// neutral colours.
    /// </summary>
    public class KillLogItem
    {
        public KillLogItem(string _dealer, Faction _delaerFactionPlayer, Faction _dealerFactionReceiver, string _receiver, Faction _receiverFactionPlayer, Faction _receiverFactionReceiver, string _weapon)
        {
            dealer = _dealer;
            dealerFactionPlayer = _delaerFactionPlayer;
            dealerFactionReceiver = _dealerFactionReceiver;

            receiver = _receiver;
            receiverFactionPlayer = _receiverFactionPlayer;
            receiverFactionReceiver = _receiverFactionReceiver;

            weapon = _weapon;
        }

        public string dealer;
        public Faction dealerFactionPlayer;
        public Faction dealerFactionReceiver;

        public string receiver;
        public Faction receiverFactionPlayer;
        public Faction receiverFactionReceiver;

        public string weapon;
    }

    public GameObject killLogInstancePrefab;

    private Faction playerFaction;
    /// <summary>
    /// A kill is logged only when the dealer or the receiver carries one of these tags.
    /// </summary>
    private string[] validTags = new string[2] { "NPC", "Player" };

    /// <summary>
    /// Filled by the event handlers and drained by HandleQueuedKills, so a burst of events is
    /// spread out over time instead of spawning entries in the same frame.
    /// </summary>
    private Queue<KillLogItem> m_KillsQueued = new Queue<KillLogItem>();

    private void Start()
    {
        EventDispatcher.instance.AddEventListener<UIOnDeathEvent>(this, KillReceived);
        EventDispatcher.instance.AddEventListener<UIGenericKillLogEvent>(this, GenericLogReceived);
        playerFaction = IGameUI.GetFactionClient();
    }

    private void OnEnable()
    {
        // Started by name so that StopCoroutine with the same name in OnDisable can stop it;
        // OnEnable runs before Start, so draining can begin before the listeners are added.
        StartCoroutine("HandleQueuedKills");
    }

    private void OnDisable()
    {
        StopCoroutine("HandleQueuedKills");
    }

    private void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<UIOnDeathEvent>(KillReceived);
        EventDispatcher.instance.RemoveEventListener<UIGenericKillLogEvent>(GenericLogReceived);
    }

    private Faction GetFaction(GameObject target)
    {
        return FactionProvider.GetFaction(target, true);
    }

    private bool CheckValidTags(GameObject target)
    {
        bool valid = false;

        foreach (var validTag in validTags)
        {
            // A destroyed or missing object fails the Unity truth test and is never valid.
            if (target && target.tag == validTag)
            {
                valid = true;
                break;
            }
        }

        return valid;
    }

    private void KillReceived(UIOnDeathEvent killReceivedEvent)
    {
        // Deaths reported while the feed is inactive are dropped rather than queued.
        if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
        {
            return;
        }

        if (!CheckValidTags(killReceivedEvent.dealer) && !CheckValidTags(killReceivedEvent.receiver))
        {
            return;
        }

        // Kills where both sides are NPCs are left out; a kill with one NPC and one untagged or
        // missing side still passes.
        if (killReceivedEvent.dealer && killReceivedEvent.receiver && killReceivedEvent.dealer.tag == "NPC" && killReceivedEvent.receiver.tag == "NPC")
        {
            return;
        }

        string dealerName = string.Empty;

        if (killReceivedEvent.dealer)
        {
            // Player names come from a DisplayNameProviderClient anywhere under the root; an
            // NPCDisplayName on the dealer itself is used only when none exists, and without
            // either the name stays empty.
            DisplayNameProviderClient nameGetter = killReceivedEvent.dealer.transform.root.GetComponentInChildren<DisplayNameProviderClient>();
            if (nameGetter)
            {
                dealerName = nameGetter.displayName.DisplayNamePlain;
            }
            else 
            {
                NPCDisplayName npcNameGetter = killReceivedEvent.dealer.GetComponent<NPCDisplayName>();
                if(npcNameGetter)
                {
                    dealerName = TextManager.Text(npcNameGetter.displayName);
                }
            }
        }

        string receiverName = string.Empty;

        if (killReceivedEvent.receiver)
        {
            DisplayNameProviderClient nameGetter = killReceivedEvent.receiver.transform.root.GetComponentInChildren<DisplayNameProviderClient>();
            if (nameGetter)
            {
                receiverName = nameGetter.displayName.DisplayNamePlain;
            }
            else
            {
                NPCDisplayName npcNameGetter = killReceivedEvent.receiver.GetComponent<NPCDisplayName>();
                if(npcNameGetter)
                {
                    receiverName = TextManager.Text(npcNameGetter.displayName);
                }
            }
        }

        Faction dealerFaction = GetFaction(killReceivedEvent.dealer);
        Faction receiverFaction = GetFaction(killReceivedEvent.receiver);

        string weapon = killReceivedEvent.weapon;

        // Only an empty string gets the fallback; the weapon string later becomes the sprite name
        // of the entry's weapon icon.
        if (weapon == string.Empty)
        {
            weapon = "generic death";
        }

        // The local faction is passed for both sides, so each label's colour depends on whether
        // that object's faction matches the local player's.
        m_KillsQueued.Enqueue(new KillLogItem(dealerName, playerFaction, dealerFaction, receiverName, playerFaction, receiverFaction, weapon));
    }

    private void GenericLogReceived(UIGenericKillLogEvent evt)
    {
        // Push down all existing kill entries
        TUUIKillLogInstance[] currentKillLogEntries = GetComponentsInChildren<TUUIKillLogInstance>();
        foreach (TUUIKillLogInstance currentKillLogEntry in currentKillLogEntries)
        {
            // Existing entries are shifted as soon as the event arrives; DequeueKill shifts them
            // again when this record is spawned.
            currentKillLogEntry.slot++;
        }

        string playerName = string.Empty;
        // This local shadows the field: here it is the faction of the event's player, not the
        // local player's.
        Faction playerFaction = GetFaction(evt.player);
        string action = evt.action;
        string icon = evt.icon;

        DisplayNameProviderClient displayNameClient = ReferenceExtensions.GetComponentInParentsOrChildren<DisplayNameProviderClient>(evt.player);
        if (displayNameClient)
        {
            playerName = displayNameClient.displayName.DisplayNamePlain;
        }

        // The action text fills the receiver label and the icon fills the weapon sprite. Pairing
        // the player's faction with itself colours the name as ally when it is AUTOBOT or
        // DECEPTICON, and UNKNOWN keeps the action text neutral.
        m_KillsQueued.Enqueue(new KillLogItem(playerName, playerFaction, playerFaction, action, playerFaction, Faction.UNKNOWN, icon));
    }

    private void DequeueKill()
    {
        if (m_KillsQueued.Count > 0)
        {
            KillLogItem killItemData = m_KillsQueued.Dequeue();

            // Push down all existing kill entries
            TUUIKillLogInstance[] currentKillLogEntries = GetComponentsInChildren<TUUIKillLogInstance>();
            foreach (TUUIKillLogInstance currentKillLogEntry in currentKillLogEntries)
            {
                // Shifting before the new child is added keeps the new entry out of the shift, so
                // it keeps its prefab slot.
                currentKillLogEntry.slot++;
            }

            // Instantiate new kill log entry at the top
            GameObject killLogInstance = NGUITools.AddChild(gameObject, killLogInstancePrefab);

            TUUIKillLogInstance killLogInstanceComponent = killLogInstance.GetComponent<TUUIKillLogInstance>();
            killLogInstanceComponent.SetDealer(killItemData.dealer);
            killLogInstanceComponent.SetDealerFaction(killItemData.dealerFactionPlayer, killItemData.dealerFactionReceiver);

            killLogInstanceComponent.SetReceiver(killItemData.receiver);
            killLogInstanceComponent.SetReceiverFaction(killItemData.receiverFactionPlayer, killItemData.receiverFactionReceiver);

            killLogInstanceComponent.SetWeapon(killItemData.weapon);
        }
    }

    private IEnumerator HandleQueuedKills()
    {
        while (enabled)
        {
            // Each dequeue waits first, so a burst of five kills takes about two seconds to appear
            // in full.
            yield return new WaitForSeconds(0.4f);

            DequeueKill();
        }
    }
}
