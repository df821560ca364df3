/*
 * Sends inter-faction chat to the server and passes incoming messages, together with the sender's
 * faction, to OnMessage subscribers, logging each one. A debug command registered in OnEnable and
 * removed in OnDisable sends a message from the console.
 */
using UnityEngine;

internal class InterFactionMessaging : ChatLoggableBehaviour
{
	public delegate void MessageHandler(string from, Faction faction, string message);
	public event InterFactionMessaging.MessageHandler OnMessage;
	public void SendInterFactionMessage(string message)
	{
		base.Log("outgoing inter-faction message: {0}", new object[]
		{
			message
		});
		base.networkView.VRPC("SendInterFactionMessage", 0, uLink.RPCMode.Server, new object[]
		{
			message
		});
	}
	[RPC]
	private void ReceiveInterFactionMessage(string from, Faction faction, string message)
	{
		// The faction is logged with the sender so that messages from different sides can be told
		// apart in the chat log.
		base.Log("incoming inter-faction message from {0} {1}: {2}", new object[]
		{
			from,
			faction,
			message
		});
		if (this.OnMessage != null)
		{
			this.OnMessage(from, faction, message);
		}
	}
	private void OnEnable()
	{
		DebugCommands.Register(DbgCmd.inter_faction_message, false, "inter_faction_message [message]", delegate(string a, uLink.NetworkPlayer b)
		{
			this.SendInterFactionMessage(DebugCommands.GetArg(a, 0));
			return "sent";
		});
	}
	private void OnDisable()
	{
		DebugCommands.Unregister(DbgCmd.inter_faction_message);
	}
}
