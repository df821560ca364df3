/*
 * Turns system messages, whether from the server or raised locally, into localized text and sends
 * them to two events. One event carries the formatted string, the other carries the text id and
 * its raw arguments. GroupMessaging uses LocalSystemMessage for its local notices.
 */
using System.Linq;
using Logging;
using UnityEngine;

internal class SystemMessaging : ChatLoggableBehaviour
{
	public delegate void MessageHandler(string message, string fromString, SystemMessageType type);
	public delegate void MessageHandlerRaw(SystemMessageType type, TextID textID, string fromString, params object[] args);

	public event SystemMessaging.MessageHandler OnMessage;
	public event SystemMessaging.MessageHandlerRaw OnMessageRaw;

	[RPC]
	private void ReceiveSystemMessage(SystemMessageType type, TextID textID, string fromString, SystemMessage args)
	{
		// The SystemMessage payload is enumerated into a plain object array, so server messages
		// and local calls share one path.
		object[] args2 = Enumerable.ToArray<object>(Enumerable.Cast<object>(args));
		this.LocalSystemMessage(type, textID, fromString, args2);
	}

	public void LocalSystemMessage(SystemMessageType type, TextID textID, string fromString = null, params object[] args)
	{
		string text = LocalizedString.New(textID, args).ToString();
		base.Log("system message {0}: {1}", new object[]
		{
			type,
			text
		});
		// The formatted event is raised before the raw one, and the raw event gets the same
		// argument array that was used for formatting.
		this.OnMessage?.Invoke(text, fromString, type);
		this.OnMessageRaw?.Invoke(type, textID, fromString, args);
	}
}
