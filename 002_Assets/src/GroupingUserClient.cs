/*
 * Keeps a client-side view of the local player's group and sends group actions to the server.
 * Start reads the group info from the character data and reads it again on every "groupInfo"
 * change. Each read runs Refresh, which rebuilds the member list paired with scene Player objects
 * and then raises OnGroupingChange. The invite, reply, leave and kick methods check the cached
 * group info first; when a check fails they post a local system message and stop, and otherwise
 * they send an RPC to the server. The debug console commands that call these methods exist only
 * while the component is enabled.
 */
using Assets.Scripts.Game.Events.Systems;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DisplayName = PlayerDisplayName;

public class GroupingUserClient : GroupingLoggableBehaviour {
	public event Action OnGroupingChange;
	private DisplayName displayName;
	private GroupInfo groupInfo;
	private SystemMessaging systemMessaging;

	/// <summary>
	/// Each entry pairs a member's info with the Player object that has the same display name, or
	/// with null when none matches. It starts empty so Members can be read before Start runs.
	/// </summary>
	private KeyValuePair<GroupMemberInfo, GameObject>[] members = new KeyValuePair<GroupMemberInfo, GameObject>[0];
	public IEnumerable<KeyValuePair<GroupMemberInfo, GameObject>> Members { get { return members; } }
	public IEnumerable<string> Invitations { get { return groupInfo.invitations; } }

	/// <summary>
	/// The first entry of the member array is treated as the leader and is compared with the local
	/// plain display name.
	/// </summary>
	public bool IsLeader { get { return InGroup && groupInfo.members[0].displayName == displayName.DisplayNamePlain; } }
	public bool InGroup { get { return groupInfo.members.Length != 0; } }
	/// <summary>
	/// A group counts as full at four members, the same limit InviteToGroup checks.
	/// </summary>
	public bool IsGroupFull { get { return groupInfo.members.Length == 4; } }
	public bool IsInGroupWith(string displayName) {
		var displayNameNormalised = displayName;
		return groupInfo.members.Any(m => DisplayName.ToNormalisedDisplayName(m.displayName) == displayNameNormalised);
	}

	/// <summary>
	/// True when any member had no Player-tagged object with a matching display name when
	/// RefreshMembers last ran.
	/// </summary>
	public bool IsMemeberCrossInstance() {
		return members.Any(a => a.Value == null);
	}

	void Start() {
		displayName = GetComponent<DisplayNameProviderClient>().displayName;
		var characterData = GetComponent<NetworkUserClientState>().Character;
		this.groupInfo = characterData.groupInfo;
		this.systemMessaging = GetComponent<SystemMessaging>();
		// The handler's last argument is the new value. It replaces the cached group info before
		// Refresh, so member lookups and listeners see the update.
		characterData.AddChangeHandler("groupInfo", (_1, _2, _3, newGroupInfoObj) => {
			this.Log("groupInfo changed: {0}", newGroupInfoObj);
			this.groupInfo = (GroupInfo)newGroupInfoObj;
			this.Refresh();
		});
		// Refresh also runs once here so that the starting group info is reflected before any
		// change arrives.
		this.Log("initial groupInfo: {0}", groupInfo);
		this.Refresh();

		// HandleLastInvite answers dialog accept/reject events for as long as the component
		// exists; OnDestroy removes the listener.
		EventDispatcher.instance.AddEventListener<CloudDialogAcceptSelectedEvent>(this, HandleLastInvite);
	}

	void OnDestroy() {
		EventDispatcher.instance.RemoveEventListener<CloudDialogAcceptSelectedEvent>(HandleLastInvite);
	}

	void OnEnable() { RegisterDebugCommands(); }
	void OnDisable() { UnregisterDebugCommands(); }

	/// <summary>
	/// Members are rebuilt before OnGroupingChange fires, so listeners that read Members see the
	/// new list.
	/// </summary>
	void Refresh() {
		RefreshMembers();
		if (OnGroupingChange != null) OnGroupingChange();
	}

	void RPC(string name, params object[] args) {
		Log("Sent {0}({1})", name, CollectionUtil.ListToString(args));
		networkView.RPC(name, uLink.RPCMode.Server, args);
	}

	void AssertIsLeader() {
		if (!IsLeader) {
			throw new Exception("Not a leader");
		}
	}

	/// <summary>
	/// Looks up the Player-tagged objects once, then matches each member by plain display name.
	/// FirstOrDefault yields null when nothing matches, so entries can hold a null GameObject.
	/// </summary>
	public void RefreshMembers() {
		var players = GameObject.FindGameObjectsWithTag("Player");
		Func<string, GameObject> getGameObject = (memberDN) => 
			players.FirstOrDefault(o => o.GetComponentInParents<DisplayNameProviderClient>(true).displayName.DisplayNamePlain == memberDN);

		members = groupInfo.members
			.Select(memberInfo => new KeyValuePair<GroupMemberInfo, GameObject>(memberInfo, getGameObject(memberInfo.displayName)))
			.ToArray();
	}


	/// <summary>
	/// Outside a group the invite goes straight to the server. Inside a group only the leader may
	/// invite, and only while the group has fewer than four members.
	/// </summary>
	public void InviteToGroup(string username) {
		if (InGroup) {
			if (!IsLeader) {
				this.systemMessaging.LocalSystemMessage(SystemMessageType.Group, TextID.ChatBoxGroupLeaderOnly);
				return;
			} 
			if (groupInfo.members.Length == 4) {
				this.systemMessaging.LocalSystemMessage(SystemMessageType.Group, TextID.ChatBoxGroupFull);
				return;
			}
		} 
		RPC("InviteToGroup", username);
	}

	/// <summary>
	/// The given name and each stored invitation are both normalised before they are compared, and
	/// the server receives the normalised name. An inviter with no matching invitation is only
	/// logged, and nothing is sent.
	/// </summary>
	public void ReplyToGroupInvitation(string inviter, bool accepted) {
		var inviterNormalised = DisplayName.ToNormalisedDisplayName(inviter);
		if (groupInfo.invitations.All(i => DisplayName.ToNormalisedDisplayName(i) != inviterNormalised)) {
			Debug.Log(string.Format("Invitation from {0} not found", inviter));
			return;
		}
		RPC("GroupInvitationResponse", inviterNormalised, accepted);
	}

	/// <summary>
	/// Answers the most recent invitation (the last element) with the dialog's choice, then hides
	/// the group-invite toast for that inviter and clears the system toast. Nothing happens when no
	/// invitations are pending.
	/// </summary>
	void HandleLastInvite(CloudDialogAcceptSelectedEvent evt) {
		if (groupInfo.invitations.Length > 0) {
			var inviter = DisplayName.ToNormalisedDisplayName(groupInfo.invitations.Last());
			RPC("GroupInvitationResponse", inviter, evt.accepted);
			EventDispatcher.instance.DispatchEvent(new HideToastEvent { overrideAny = true,  toastType=TUUIToastPopUp.ToastType.GroupInvite, inviter = inviter}, true);
			EventDispatcher.instance.DispatchEvent(new ClearSystemToast(), true);
		}
	}

	public void LeaveGroup() {
		if (!InGroup) {
			this.systemMessaging.LocalSystemMessage(SystemMessageType.Group, TextID.ChatBoxGroupNotInGroup);
			return;
		}
		RPC("LeaveGroup");
	}

	/// <summary>
	/// The checks run in this order: in a group, is leader, not kicking self, target is a member.
	/// The first check that fails posts its message, and no RPC is sent.
	/// </summary>
	public void KickGroupMember(string memberDisplayName) {
		if (!this.InGroup) {
			this.systemMessaging.LocalSystemMessage(SystemMessageType.Group, TextID.ChatBoxGroupNotInGroup);
			return;
		}
		if (!this.IsLeader) {
			this.systemMessaging.LocalSystemMessage(SystemMessageType.Group, TextID.ChatBoxGroupLeaderOnly);
			return;
		}
		var memberDisplayNameNormalised = DisplayName.ToNormalisedDisplayName(memberDisplayName);
		if (memberDisplayNameNormalised == displayName.DisplayNameNormalised) {
			this.systemMessaging.LocalSystemMessage(SystemMessageType.Group, TextID.ChatBoxGroupCannotKickSelf);
			return;
		}
		if (this.groupInfo.members.All(memberInfo => DisplayName.ToNormalisedDisplayName(memberInfo.displayName) != memberDisplayNameNormalised)) {
			this.systemMessaging.LocalSystemMessage(SystemMessageType.Group, TextID.ChatBoxAllUsernameNotFound, memberDisplayName, memberDisplayName);
			return;
		}
		
		RPC("KickGroupMember", memberDisplayNameNormalised);
	}

	/// <summary>
	/// Unlike the other actions, a non-leader gets an exception here rather than a chat message.
	/// </summary>
	public void DisbandGroup() {
		AssertIsLeader();
		RPC("DisbandGroup");
	}


	/// <summary>
	/// Each command passes its first argument as the player name where it needs one and returns
	/// null. group_dump prints the cached members and invitations.
	/// </summary>
	void RegisterDebugCommands() {
		DebugCommands.Register(DbgCmd.group_invite, false, "group_invite [player]", (input, _info) => {
			InviteToGroup(DebugCommands.GetArg(input, 0));
			return null;
		});
		DebugCommands.Register(DbgCmd.group_accept, false, "group_accept [inviter]", (input, _info) => {
			ReplyToGroupInvitation(DebugCommands.GetArg(input, 0), true);
			return null;
		});
		DebugCommands.Register(DbgCmd.group_reject, false, "group_reject [inviter]", (input, _info) => {
			ReplyToGroupInvitation(DebugCommands.GetArg(input, 0), false);
			return null;
		});
		DebugCommands.Register(DbgCmd.group_leave, false, null, (input, _info) => {
			LeaveGroup();
			return null;
		});
		DebugCommands.Register(DbgCmd.group_kick, false, "group_kick [member]", (input, _info) => {
			KickGroupMember(DebugCommands.GetArg(input, 0));
			return null;
		});
		DebugCommands.Register(DbgCmd.group_disband, false, null, (input, _info) => {
			DisbandGroup();
			return null;
		});
		DebugCommands.Register(DbgCmd.group_dump, false, null, (input, _info) => {
			DebugConsole.LogFormat("{0} members", groupInfo.members.Length);
			foreach (var member in groupInfo.members) {
				DebugConsole.Log(member);
			}
			DebugConsole.LogFormat("{0} invitations", groupInfo.invitations.Length);
			foreach (var invitation in groupInfo.invitations) {
				DebugConsole.Log(invitation);
			}
			return null;
		});
	}

	void UnregisterDebugCommands() {
		DebugCommands.Unregister(DbgCmd.group_invite);
		DebugCommands.Unregister(DbgCmd.group_accept);
		DebugCommands.Unregister(DbgCmd.group_reject);
		DebugCommands.Unregister(DbgCmd.group_leave);
		DebugCommands.Unregister(DbgCmd.group_kick);
		DebugCommands.Unregister(DbgCmd.group_disband);
		DebugCommands.Unregister(DbgCmd.group_dump);
	}

}
