/*
 * Sends private messages to the server and passes incoming ones to OnMessage subscribers. Messages
 * that arrive while nobody is subscribed are buffered, and Update delivers them once a handler
 * exists, so early messages are not lost.
 */
using System.Collections.Generic;
using UnityEngine;

internal class PrivateMessaging : ChatLoggableBehaviour
{
	private struct Message
	{
		public readonly string from;
		public readonly string to;
		public readonly string message;
		public Message(string from, string to, string message)
		{
			this.from = from;
			this.to = to;
			this.message = message;
		}
	}
	public delegate void MessageHandler(string from, string to, string message);
	public event PrivateMessaging.MessageHandler OnMessage;
	/// <summary>
	/// Holds messages in arrival order while OnMessage has no subscribers.
	/// </summary>
	private readonly List<PrivateMessaging.Message> bufferredMessages = new List<PrivateMessaging.Message>();
	public void SendMessage(string to, string message)
	{
		base.Log("private message to {0}: {1}", new object[]
		{
			to,
			message
		});
		base.networkView.VRPC("SendPrivateMessage", 0, uLink.RPCMode.Server, new object[]
		{
			to,
			message
		});
	}
	[RPC]
	private void ReceivePrivateMessage(string from, string to, string message)
	{
		base.Log("private message from {0} to {1}: {2}", new object[]
		{
			from,
			to,
			message
		});
		if (this.OnMessage != null)
		{
			this.OnMessage(from, to, message);
		}
		else
		{
			// With no subscriber, the message is kept here and is not dropped.
			this.bufferredMessages.Add(new PrivateMessaging.Message(from, to, message));
		}
	}
	/// <summary>
	/// Checked every frame; the buffer is delivered in arrival order to the first subscribers
	/// present, then emptied so no message is delivered twice.
	/// </summary>
	private void Update()
	{
		if (this.OnMessage != null)
		{
			foreach (PrivateMessaging.Message current in this.bufferredMessages)
			{
				this.OnMessage(current.from, current.to, current.message);
			}
			this.bufferredMessages.Clear();
		}
	}
	private void OnEnable()
	{
		DebugCommands.Register(DbgCmd.private_message, false, "private_message [to] [message]", delegate(string a, uLink.NetworkPlayer b)
		{
			// The first argument is used as the recipient, and the text after it as the message.
			this.SendMessage(DebugCommands.GetArg(a, 0), DebugCommands.GetAfterArg(a, 0));
			return "sent";
		});
	}
	private void OnDisable()
	{
		DebugCommands.Unregister(DbgCmd.private_message);
	}
}
