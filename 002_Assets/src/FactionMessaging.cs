/*
 * Sends faction chat to the server and passes incoming faction messages to OnMessage subscribers,
 * logging both ways. A debug command that sends a message exists only while the component is
 * enabled.
 */
using UnityEngine;

internal class FactionMessaging : ChatLoggableBehaviour
{
	public delegate void MessageHandler(string from, string message);
	public event FactionMessaging.MessageHandler OnMessage;
	public void SendFactionMessage(string message)
	{
		base.Log("outgoing faction message: {0}", new object[]
		{
			message
		});
		base.networkView.VRPC("SendFactionMessage", 0, uLink.RPCMode.Server, new object[]
		{
			message
		});
	}
	[RPC]
	private void ReceiveFactionMessage(string from, string message)
	{
		base.Log("incoming faction message: {0}", new object[]
		{
			message
		});
		if (this.OnMessage != null)
		{
			this.OnMessage(from, message);
		}
	}
	private void OnEnable()
	{
		// Registration is paired with the Unregister in OnDisable, so disabling and then enabling
		// again registers the command once more.
		DebugCommands.Register(DbgCmd.faction_message, false, "faction_message [message]", delegate(string a, uLink.NetworkPlayer b)
		{
			this.SendFactionMessage(DebugCommands.GetArg(a, 0));
			return "sent";
		});
	}
	private void OnDisable()
	{
		DebugCommands.Unregister(DbgCmd.faction_message);
	}
}
