using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The debug console's log: the lines written to it (kept, newest last, up to MaxLines) also go
/// to the engine log. Its prefab ("Debug/DebugConsole") carries the DebugCommands beside it.
/// </summary>
public class DebugConsole : MonoBehaviour
{
	public enum MessageType
	{
		NORMAL,
		OUTPUT,
		WARNING,
		ERROR,
	}

	public struct Message
	{
		public string text;
		public MessageType type;
	}

	public const int MaxLines = 500;

	private static readonly List<Message> messages = new List<Message>();

	public static IList<Message> Messages
	{
		get { return messages.AsReadOnly(); }
	}

	public static void Log(object message)
	{
		Log(message, MessageType.NORMAL);
	}

	public static void Log(object message, MessageType type)
	{
		string text = message == null ? "null" : message.ToString();
		messages.Add(new Message { text = text, type = type });
		if (messages.Count > MaxLines)
		{
			messages.RemoveAt(0);
		}
		switch (type)
		{
			case MessageType.WARNING:
				Debug.LogWarning(text);
				break;
			case MessageType.ERROR:
				Debug.LogError(text);
				break;
			default:
				Debug.Log(text);
				break;
		}
	}

	public static void LogFormat(string format, params object[] args)
	{
		Log(string.Format(format, args));
	}

	/// <summary>
	/// A player is an admin only when it is this client's own player and the server marked its
	/// character as an admin.
	/// </summary>
	public static bool IsAdmin(uLink.NetworkPlayer player)
	{
		if (player != uLink.Network.player)
		{
			return false;
		}
		NetworkUserSingleton users = RegistrySingleton<NetworkUserSingleton>.instance;
		NetworkUserClient user = users != null ? users.OwnerNetworkUser : null;
		NetworkUserClientState state = user != null ? user.GetComponent<NetworkUserClientState>() : null;
		return state != null && state.Character != null && state.Character.isAdmin;
	}
}
