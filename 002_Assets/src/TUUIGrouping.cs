/*
 * Drives the group panel. Every frame it rebuilds up to four member slots from the grouping user's
 * member list and writes names, ranks, portraits, overlays and button visibility into
 * TUUIDataStore keys of the form Grouping.GroupPlayer{slot}.{field}. Slot 1 is the local player,
 * then the leader unless that is the local player, then the remaining members. Kick, leave and
 * disband buttons reach this class as dispatched events, and each handler hides member locator
 * markers, stops them being shown again, then asks the grouping user to act. Grouping changes and
 * toast availability trigger Refresh, which shows or hides the group invitation toast.
 */
using Assets.Scripts.Game.Events.Systems;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HideGroupInvitation = InviteResultGroupResultEvent;

public class TUUIGrouping : TUUIBaseScene
{
    /// <summary>
    /// Key prefix: the slot number and a field name are appended, so slot 2's name goes to
    /// Grouping.GroupPlayer2.playername.
    /// </summary>
    private string m_propertyPrefix = "Grouping.GroupPlayer";

    // Fields
    private GroupingUserClient groupingUser;
    /// <summary>
    /// Passed to the commander-level lookup for remote members present in this instance.
    /// </summary>
    private Faction faction;
    /// <summary>
    /// Members are matched to the local player by comparing display names with this value, not by
    /// object.
    /// </summary>
    private string localDisplayName;
    private GameObject localPlayer;
    private GameObject localUser;
    /// <summary>
    /// Per-slot cache for in-instance members: slot n is stored at index n-1, and the array is
    /// cleared at the start of every rebuild.
    /// </summary>
    private GroupPlayerInfo[] m_playerGroupInfo = new GroupPlayerInfo[4];
    /// <summary>
    /// The leave, kick and disband handlers set this false so the per-frame rebuild stops making
    /// locator markers visible again; it is set back to true once there is no group.
    /// </summary>
    bool allowOffScreenLocRefresh = true;
    /// <summary>
    /// Latch that makes the locator hiding and refresh event after leaving a group run once, not
    /// every frame; it is cleared whenever a group exists again.
    /// </summary>
    bool removedAllLocItems = false;

    // Methods
    private void Start()
    {
        // Requests come from the kick, leave and disband button components; bot spawns and UI
        // proxy creation prompt a rebuild or a member refresh.
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<LeaveRequest>(this.OnLeaveRequest));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<KickRequest>(this.OnKickRequest));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<BotSpawned>(this.OnBotSpawned));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<DisbandGroupRequest>(this.OnDisbandRequest));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<UIProxyInstantiatedEvent>(this.OnProxyAdded));

        groupingUser = IGameUI.GetGroupingUser();

        localPlayer = PlayerControlClient.localPlayer;
        localUser = IGameUI.GetLocalUser();
        localDisplayName = IGameUI.GetDisplayName();
        faction = IGameUI.GetFactionClient(null);

        // Hooks Refresh to the owner user's grouping changes; it runs now if the owner network
        // user already exists, otherwise when NetworkUserSingleton reports it ready.
        Action<NetworkUserClient> action = (NetworkUserClient ownerNetworkUser) =>
        {
            ownerNetworkUser.GetComponent<GroupingUserClient>().OnGroupingChange += this.Refresh;
        };

        // When the toast popup becomes available, Refresh re-evaluates pending invitations.
        TUUIToastPopUp.UIToastPopupAvailble += this.ToastPopupAvailble;

        if ((RegistrySingleton<NetworkUserSingleton>.instance != null) && (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser != null))
        {
            action(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser);
        }
        else
        {
            NetworkUserSingleton.OnNetworkUserReady += action;
        }

        // Tooltip texts for the kick, disband and leave buttons are written once here because they
        // do not vary per slot.
        TUUIDataStore.instance.SetValue("Grouping.GroupManagementPanel.Tooltip.Kick.Title", TextManager.Text(TextID.GroupKickName));
        TUUIDataStore.instance.SetValue("Grouping.GroupManagementPanel.Tooltip.Kick.Desc", TextManager.Text(TextID.GroupKickDesc));

        TUUIDataStore.instance.SetValue("Grouping.GroupManagementPanel.Tooltip.Disband.Title", TextManager.Text(TextID.GroupDisbandName));
        TUUIDataStore.instance.SetValue("Grouping.GroupManagementPanel.Tooltip.Disband.Desc", TextManager.Text(TextID.GroupDisbandDesc));

        TUUIDataStore.instance.SetValue("Grouping.GroupManagementPanel.Tooltip.Leave.Title", TextManager.Text(TextID.GroupLeaveName));
        TUUIDataStore.instance.SetValue("Grouping.GroupManagementPanel.Tooltip.Leave.Desc", TextManager.Text(TextID.GroupLeaveDesc));


        // this only sets the strings for certain UI elements. AKA, tooltips.
        TUUIDataStore.instance.SetValue("SocialRight.GroupButton.Tooltips.Title", TextManager.Text(TextID.UIGameGroupManagementTooltipTitle));
        TUUIDataStore.instance.SetValue("SocialRight.GroupButton.Tooltips.Description", TextManager.Text(TextID.UIGameGroupManagementTooltipDescription));
    }

    /// <summary>
    /// Removes the event listeners added in Start and drops the grouping user reference.
    /// </summary>
    private void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<LeaveRequest>(new EventDispatcher.EventDelegate<LeaveRequest>(this.OnLeaveRequest));
        EventDispatcher.instance.RemoveEventListener<KickRequest>(new EventDispatcher.EventDelegate<KickRequest>(this.OnKickRequest));
        EventDispatcher.instance.RemoveEventListener<BotSpawned>(new EventDispatcher.EventDelegate<BotSpawned>(this.OnBotSpawned));
        EventDispatcher.instance.RemoveEventListener<DisbandGroupRequest>(new EventDispatcher.EventDelegate<DisbandGroupRequest>(this.OnDisbandRequest));
        EventDispatcher.instance.RemoveEventListener<UIProxyInstantiatedEvent>(new EventDispatcher.EventDelegate<UIProxyInstantiatedEvent>(this.OnProxyAdded));

        TUUIToastPopUp.UIToastPopupAvailble -= this.ToastPopupAvailble;

        groupingUser = null;
    }

    /// <summary>
    /// The panel is rebuilt every frame, so a membership change shows within one frame even without
    /// an event.
    /// </summary>
    private void Update()
    {
        this.RefreshGroupMembers();
    }

    /// <summary>
    /// Display names are stored upper-case.
    /// </summary>
    private void SetPlayerName(int a, string b)
    {
        string key = this.m_propertyPrefix + a + ".playername";
        TUUIDataStore.instance.SetValue<string>(key, b.ToUpper());
    }
    /// <summary>
    /// Stores the portrait identifier as given; callers pass the member's bot id as text.
    /// </summary>
    private void SetPlayerPortrait(int a, string b)
    {
        string key = this.m_propertyPrefix + a + ".playerportrait";
        TUUIDataStore.instance.SetValue<string>(key, b);
    }
    /// <summary>
    /// Slot a goes to index a-1, so only slots 1 to 4 fit; the health component is looked up on the
    /// member's object.
    /// </summary>
    private void SetPlayerGroupInfo(int a, GameObject b, bool c)
    {
        this.m_playerGroupInfo[a - 1] = new GroupPlayerInfo
        {
            playerObject = b,
            healthComponent = b.GetComponent<HealthComponent>(),
            isLeader = c
        };
    }
    /// <summary>
    /// Finds the rank text for a slot by one of three routes: the local player's own progression,
    /// the local user's progression when the local member is shown as cross-instance, or the game
    /// mode's stats for a remote member in this instance. Progression levels are shown plus one and
    /// padded to three digits, so a CurrentCommanderLevel of 4 becomes "005".
    /// </summary>
    private void SetPlayerRank(int a, GameObject b, bool isProxy, bool isLocal)
    {
        int num = 0;

        // Remote members in another instance have no object to query, so their rank is written as
        // 0 and the method ends.
        if (isProxy && !isLocal)
        {
            TUUIDataStore.instance.SetValue(this.m_propertyPrefix + a + ".playerrank", num.ToString());
            return;
        }

        // Unity objects test false once destroyed, so the local player is fetched again if it was
        // lost.
        if (!(bool)localPlayer)
        {
            localPlayer = PlayerControlClient.localPlayer;
        }

        if (b == this.localPlayer && this.localPlayer != null)
        {
            ProgressionManagerClient progressionManagerClient = b.GetComponentInParents<ProgressionManagerClient>(true);
            if ((bool)progressionManagerClient)
            {
                num = progressionManagerClient.CurrentCommanderLevel + 1;
            }
        }
        else if (isProxy && (b == null) && isLocal)
        {
            // Local member shown as cross-instance: there is no player object, so the local user's
            // progression is read instead.
            if (!(bool)localUser)
            {
                localUser = IGameUI.GetLocalUser();
            }

            ProgressionManagerClient progressionManagerClient = this.localUser.GetComponent<ProgressionManagerClient>();
            if ((bool)progressionManagerClient)
            {
                num = progressionManagerClient.CurrentCommanderLevel + 1;
            }
        }
        else
        {
            // Remote member in this instance: its network view ID and the local faction feed the
            // commander-level lookup; without a NetworkUserProxyState the rank stays 0 and shows
            // as "000".
            GameModePlayerStatsManager playerStatsManager = GameModeManager.Get().PlayerStatsManager;
            NetworkUserProxyState componentInParents = b.GetComponentInParents<NetworkUserProxyState>(true);
            if (componentInParents != null)
            {
                uLink.NetworkViewID viewID = componentInParents.networkView.viewID;
                num = playerStatsManager.GetPlayerCommanderLevel(viewID, this.faction);
            }
        }

        TUUIDataStore.instance.SetValue<string>(this.m_propertyPrefix + a + ".playerrank", num.ToString("D3"));
    }
    /// <summary>
    /// The kick button shows only on rows the local leader may kick: not the leader's row and not
    /// the local player's row.
    /// </summary>
    private void SetPlayerShowKick(int a, bool isPlayerLeader, bool isPlayerLocal, bool isLocalLeader)
    {
        if ((!isPlayerLeader && !isPlayerLocal) && isLocalLeader)
        {
            TUUIDataStore.instance.SetValue<bool>(this.m_propertyPrefix + a + ".playershowkick", true);
        }
        else
        {
            TUUIDataStore.instance.SetValue<bool>(this.m_propertyPrefix + a + ".playershowkick", false);
        }
    }
    /// <summary>
    /// Leave shows only on the local player's row.
    /// </summary>
    private void SetPlayerLeave(int a, bool isPlayerLocal)
    {
        TUUIDataStore.instance.SetValue<bool>(this.m_propertyPrefix + a + ".playershowleave", isPlayerLocal);
    }
    /// <summary>
    /// Disband shows only on the local player's row, and only when that player leads.
    /// </summary>
    private void SetPlayerDisband(int a, bool isPlayerLeader, bool isPlayerLocal)
    {
        if (isPlayerLeader && isPlayerLocal)
        {
            TUUIDataStore.instance.SetValue<bool>(this.m_propertyPrefix + a + ".playershowdisband", true);
        }
        else
        {
            TUUIDataStore.instance.SetValue<bool>(this.m_propertyPrefix + a + ".playershowdisband", false);
        }
    }
    /// <summary>
    /// Fills slots from the current group, or hides locator markers when there is no group, then
    /// blanks every slot after the last member up to slot 4.
    /// </summary>
    private void RefreshGroupMembers()
    {
        Array.Clear(this.m_playerGroupInfo, 0, this.m_playerGroupInfo.Length);

        List<KeyValuePair<GroupMemberInfo, GameObject>> orderedgroup = new List<KeyValuePair<GroupMemberInfo, GameObject>>();

        // Slots are 1-based; after the loop this is one past the last filled slot.
        int currentMemberSlot = 1;
        if (groupingUser && groupingUser.InGroup)
        {
            removedAllLocItems = false;

            // Re-read on each rebuild because the local player object can change.
            this.localPlayer = PlayerControlClient.localPlayer;

            // 1 - add local player
            foreach (KeyValuePair<GroupMemberInfo, GameObject> element in groupingUser.Members)
            {
                bool isPlayerLocal = (element.Key.displayName == this.localDisplayName);
                if (isPlayerLocal)
                {
                    orderedgroup.Add(element);
                    break;
                }
            }

            // 2 - check if local player is Leader
            bool isLocalLeader = (this.localDisplayName == groupingUser.Members.First().Key.displayName);
            // The first entry of Members is treated as the leader throughout; when the local
            // player is not the leader, the leader takes slot 2.
            if (!isLocalLeader)
            {
                orderedgroup.Add(groupingUser.Members.First());
            }

            // 3 - Add remaining group members
            foreach (KeyValuePair<GroupMemberInfo, GameObject> element in groupingUser.Members)
            {
                // Contains skips entries already placed in steps 1 and 2, so no member appears
                // twice. Example: Members [A (leader), B, L, C] with L local gives [L, A, B, C];
                // Members [L, B, C] with L leading gives [L, B, C].
                if (!orderedgroup.Contains(element))
                {
                    orderedgroup.Add(element);
                }
            }

            // Load Group UI
            foreach (KeyValuePair<GroupMemberInfo, GameObject> kvp in orderedgroup)
            {
                bool isPlayerLocal = (kvp.Key.displayName == this.localDisplayName);
                // The leader test compares keys with the first entry, while the local test
                // compares display names.
                bool isPlayerLeader = kvp.Key == groupingUser.Members.First().Key;

                //	Draw the proper widget, if remote group member is found. 
                if (kvp.Value != null)
                {
                    // Member present in this instance: health and shield are shown and both
                    // cross-instance overlays are cleared.
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playeractive", true);
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playerleader", isPlayerLeader);
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".crossInstanceOverlay.Active", false);
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".PortraitOverlays.DiffrentInstanceActive", false);
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playerHealth.Active", true);
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playerShield.Active", true);
                    this.SetPlayerName(currentMemberSlot, kvp.Key.displayName);
                    this.SetPlayerShowKick(currentMemberSlot, isPlayerLeader, isPlayerLocal, isLocalLeader);
                    this.SetPlayerLeave(currentMemberSlot, isPlayerLocal);
                    this.SetPlayerDisband(currentMemberSlot, isPlayerLeader, isPlayerLocal);
                    // Only in-instance members get a GroupPlayerInfo entry, since only they have
                    // an object and a health component.
                    this.SetPlayerGroupInfo(currentMemberSlot, kvp.Value, isPlayerLeader);
                    this.SetPlayerPortrait(currentMemberSlot, kvp.Key.botId.ToString());
                    // With isProxy false, the rank comes from the local progression or from the
                    // stats lookup by object.
                    this.SetPlayerRank(currentMemberSlot, kvp.Value, false, isPlayerLocal);

                    LocatorHUDComponent LocComponent = kvp.Value.GetComponent<LocatorHUDComponent>();
                    // Locator markers are turned on only while no leave, kick or disband has been
                    // requested.
                    if (LocComponent && allowOffScreenLocRefresh)
                    {
                        LocComponent.isVisible = true;
                    }
                }
                //	If something is wrong, then this is another profile that is part of the squad. This profile is in a different coop instance
                //  WE ARE CROSS INSTANCE
                else if ((kvp.Value == null) && (kvp.Key != null))
                {
                    // Member without an object in this instance: the portrait is marked as a
                    // different instance and the health and shield bars are hidden.
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playeractive", true);
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playerleader", isPlayerLeader);

                    // The cross-instance overlay is shown for other members only, never on the
                    // local player's own row.
                    if (!isPlayerLocal)
                    {
                        TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".crossInstanceOverlay.Active", true);
                    }
                    else
                    {
                        TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".crossInstanceOverlay.Active", false);
                    }
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".PortraitOverlays.DiffrentInstanceActive", true);
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playerHealth.Active", false);
                    TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playerShield.Active", false);

                    this.SetPlayerName(currentMemberSlot, kvp.Key.displayName);
                    this.SetPlayerShowKick(currentMemberSlot, isPlayerLeader, isPlayerLocal, isLocalLeader);
                    this.SetPlayerLeave(currentMemberSlot, isPlayerLocal);

                    this.SetPlayerDisband(currentMemberSlot, isPlayerLeader, isPlayerLocal);
                    this.SetPlayerPortrait(currentMemberSlot, kvp.Key.botId.ToString());
                    // A null object with isProxy true sends SetPlayerRank down one of its
                    // cross-instance routes.
                    this.SetPlayerRank(currentMemberSlot, null, true, isPlayerLocal);
                }
                currentMemberSlot++;
            }

            // Member count for the social button: three members leave the slot at 4 and store "3".
            TUUIDataStore.instance.SetValue("SocialRightQueueItem.ButtonGroupMembers", (currentMemberSlot - 1).ToString());
        }
        else
        {
            // Runs once after leaving a group: hides the locator marker of every object tagged
            // Player and broadcasts a locator refresh.
            if (!removedAllLocItems)
            {
                // hide everyone's locator boxes
                GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
                for (var i2 = 0; i2 < players.Length; i2++)
                {
                    LocatorHUDComponent LocComponent2 = players[i2].GetComponent<LocatorHUDComponent>();
                    if (LocComponent2)
                    {
                        LocComponent2.isVisible = false;
                    }
                }

                EventDispatcher.instance.DispatchEvent(new RefreshLocatorHUDElements(), true);
                removedAllLocItems = true;
            }

            // With no group, locator markers may be turned on again once a new group forms.
            allowOffScreenLocRefresh = true;
            // Written as an empty string, not "0", when there is no group.
            TUUIDataStore.instance.SetValue<string>("SocialRightQueueItem.ButtonGroupMembers", String.Empty);
        }


        // Blanks the slots from the first unused one through slot 4: two members clear slots 3 and
        // 4, and no group clears all four. Buttons are hidden so empty rows offer no actions.
        while (currentMemberSlot < 5)
        {
            TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playeractive", false);
            TUUIDataStore.instance.SetValue(this.m_propertyPrefix + currentMemberSlot + ".playername", string.Empty);
            TUUIDataStore.instance.SetValue<string>(this.m_propertyPrefix + currentMemberSlot + ".playerportrait", String.Empty);
            TUUIDataStore.instance.SetValue<float>(this.m_propertyPrefix + currentMemberSlot + ".playerhealth", 0f);
            TUUIDataStore.instance.SetValue<float>(this.m_propertyPrefix + currentMemberSlot + ".playershield", 0f);
            TUUIDataStore.instance.SetValue<string>(this.m_propertyPrefix + currentMemberSlot + "playerstatustype", String.Empty);
            TUUIDataStore.instance.SetValue<bool>(this.m_propertyPrefix + currentMemberSlot + "playerstatusactive", false);

            // Reset all buttons
            TUUIDataStore.instance.SetValue<bool>(this.m_propertyPrefix + currentMemberSlot + ".playershowkick", false);
            TUUIDataStore.instance.SetValue<bool>(this.m_propertyPrefix + currentMemberSlot + ".playershowdisband", false);
            TUUIDataStore.instance.SetValue<bool>(this.m_propertyPrefix + currentMemberSlot + ".playershowleave", false);
            currentMemberSlot++;
        }
    }

    /// <summary>
    /// Hides the locator markers of in-instance members and stops the rebuild from showing them
    /// again, then asks the grouping user to leave.
    /// </summary>
    private void OnLeaveRequest(LeaveRequest m)
    {
        allowOffScreenLocRefresh = false;

        foreach (KeyValuePair<GroupMemberInfo, GameObject> kvp in groupingUser.Members.Where(element => element.Value != null))
        {
            LocatorHUDComponent LocComponent = kvp.Value.GetComponent<LocatorHUDComponent>();
            if (LocComponent)
            {
                LocComponent.isVisible = false;
            }
        }

        groupingUser.LeaveGroup();
    }

    /// <summary>
    /// slot is 1-based and indexes Members in that collection's own order, so slot 2 reads element
    /// 1. The display name at that index is the one kicked; that member's locator marker is hidden
    /// first if the member has an object here.
    /// </summary>
    private void OnKickRequest(KickRequest m)
    {
        allowOffScreenLocRefresh = false;

        var groupArray = groupingUser.Members.ToArray();
        string kickPlayerName = groupArray[m.slot - 1].Key.displayName;

        if (groupArray[m.slot - 1].Value != null)
        {
            LocatorHUDComponent LocComponent = groupArray[m.slot - 1].Value.GetComponent<LocatorHUDComponent>();
            if (LocComponent)
            {
                LocComponent.isVisible = false;
            }
        }

        groupingUser.KickGroupMember(kickPlayerName);
    }

    /// <summary>
    /// Hides locator markers as the leave handler does, then disbands the whole group.
    /// </summary>
    private void OnDisbandRequest(DisbandGroupRequest m)
    {
        allowOffScreenLocRefresh = false;

        foreach (KeyValuePair<GroupMemberInfo, GameObject> kvp in groupingUser.Members.Where(element => element.Value != null))
        {
            LocatorHUDComponent LocComponent = kvp.Value.GetComponent<LocatorHUDComponent>();
            if (LocComponent)
            {
                LocComponent.isVisible = false;
            }
        }

        groupingUser.DisbandGroup();
    }

    /// <summary>
    /// A newly spawned bot may belong to a member, so the slots are rebuilt at once rather than
    /// waiting for Update.
    /// </summary>
    private void OnBotSpawned(BotSpawned m)
    {
        RefreshGroupMembers();
    }
    /// <summary>
    /// The grouping user re-reads its members when a UI proxy is created; this is skipped while no
    /// grouping user is set.
    /// </summary>
    private void OnProxyAdded(UIProxyInstantiatedEvent m)
    {
        if (groupingUser)
        {
            groupingUser.RefreshMembers();
        }
    }

    /// <summary>
    /// Only a true notification triggers Refresh; false is ignored.
    /// </summary>
    private void ToastPopupAvailble(bool m)
    {
        if (m == true)
        {
            this.Refresh();
        }
    }

    /// <summary>
    /// Shows the toast for the first pending invitation, or hides it when none remain, then always
    /// broadcasts RefreshEvent, even with no grouping user.
    /// </summary>
    private void Refresh()
    {
        if (groupingUser)
        {
            Logging.Logger.Info(UILog.EVENTS, "Refreshed TUUIGrouping, members {0}, invitations {0}", CollectionUtil.ListToString(groupingUser.Members), CollectionUtil.ListToString(groupingUser.Invitations));
            if (groupingUser.Invitations.Any())
            {
                ShowInvitationPopup(groupingUser.Invitations.First());
            }
            else
            {
                HideInvitationPopup();
            }
        }

        RefreshEvent showDebugEvent = new RefreshEvent();
        EventDispatcher.instance.DispatchEvent(showDebugEvent, true);
    }

    /// <summary>
    /// Group-type toasts are cancelled first so the new invite replaces any earlier one; the
    /// grouping user and the inviter's name travel with the event.
    /// </summary>
    private void ShowInvitationPopup(String inviter)
    {
        CancelToastEvent canceltoastdata = new CancelToastEvent();
        canceltoastdata.type = TUUIChat.promptTypes.group;
        EventDispatcher.instance.DispatchEvent(canceltoastdata, true);

        TUEventGroupInviteToastPopUp toastinviteData = new TUEventGroupInviteToastPopUp();
        toastinviteData.toastType = TUUIToastPopUp.ToastType.GroupInvite;
        toastinviteData.groupingUser = groupingUser;
        toastinviteData.inviter = inviter;
        toastinviteData.overrideAny = true;
        toastinviteData.singleInstance = true;
        toastinviteData.singleInstanceDontOverwrite = true;
        
        EventDispatcher.instance.DispatchEvent(toastinviteData, true);
    }

    private void HideInvitationPopup()
    {
        // HideGroupInvitation is an alias for InviteResultGroupResultEvent.
        HideGroupInvitation groupInviteData = new HideGroupInvitation();
        EventDispatcher.instance.DispatchEvent(groupInviteData, true);
    }

    /// <summary>
    /// Per-slot snapshot of an in-instance member: its object, its health component and its leader
    /// flag.
    /// </summary>
    class GroupPlayerInfo
    {
        public GameObject playerObject;
        public HealthComponent healthComponent;
        public bool isLeader;
    }
}
