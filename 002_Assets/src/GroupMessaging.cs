/*
 * Sends group chat to the server and passes incoming group messages to OnMessage subscribers.
 * Start caches the grouping and system-messaging components on the same object, and
 * SendGroupMessage depends on them. A debug command registered while the component is enabled
 * sends a message.
 */
using UnityEngine;

internal class GroupMessaging : ChatLoggableBehaviour
{
	public delegate void MessageHandler(string from, string message);
	public event GroupMessaging.MessageHandler OnMessage;
	private GroupingUserClient groupingUser;
	private SystemMessaging systemMessaging;
	private void Start()
	{
		this.groupingUser = base.GetComponent<GroupingUserClient>();
		this.systemMessaging = base.GetComponent<SystemMessaging>();
	}
	public void SendGroupMessage(string message)
	{
		// Outside a group no RPC is sent; the player gets a local group-type system message
		// instead, with no server round trip.
		if (!this.groupingUser.InGroup)
		{
			this.systemMessaging.LocalSystemMessage(SystemMessageType.Group, TextID.ChatBoxGroupNotInGroup, string.Empty, new object[0]);
			return;
		}
		base.Log("group message: {0}", new object[]
		{
			message
		});
		base.networkView.RPC<string>("SendGroupMessage", uLink.RPCMode.Server, message);
	}
	[RPC]
	private void ReceiveGroupMessage(string from, string message)
	{
		base.Log("group message from {0}: {1}", new object[]
		{
			from,
			message
		});
		if (this.OnMessage != null)
		{
			this.OnMessage(from, message);
		}
	}
	private void OnEnable()
	{
		DebugCommands.Register(DbgCmd.group_message, false, "group_message [message]", delegate(string a, uLink.NetworkPlayer b)
		{
			// A -1 index is passed so that the text given to the debug command is sent as the
			// message.
			this.SendGroupMessage(DebugCommands.GetAfterArg(a, -1));
			return "sent";
		});
	}
	private void OnDisable()
	{
		DebugCommands.Unregister(DbgCmd.group_message);
	}
}
