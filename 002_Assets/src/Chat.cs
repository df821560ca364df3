/*
 * Client-side chat log component. It stays disabled until the client connects to the server, and
 * only then subscribes to client state changes. Messages come in through the SendChat RPC or the
 * Local* methods, and every one passes through AddChat. AddChat appends the message, asks for
 * auto-scroll, raises newMessages and trims the oldest entry. GetMessages hands the live list to
 * the UI and lowers the flag. Returning to the login screen clears everything and re-adds the help
 * messages. The sender display name is looked up lazily and cached until ResetChat clears it.
 */
using Logging;
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using PropertySystem;

[RequireComponent(typeof(uLinkNetworkView))]
public partial class Chat : RegistrySingleton<Chat>
{
	/// <summary>
	/// ExternalSendChat truncates outgoing text to this many characters before it strips any group
	/// prefix.
	/// </summary>
	public const int MaxMessageLength = 500;
	private const float windowMarginX = 10;
	private const float windowMarginY = 10;
	private const string serverName = "Server";

	public enum Position
	{
		BottomLeft,
		BottomRight,
		TopLeft,
		TopRight
	}

	public Position position = Position.BottomLeft;
	public KeyCode toggleKey = KeyCode.Insert;
	public bool isVisible = true;
	public bool isTyping = false;
	public MonoBehaviour[] enableWhenTyping;
	public MonoBehaviour[] disableWhenTyping;

	// GUI
	public GUISkin guiSkin;
	public int guiDepth = 0;

	/// <summary>
	/// AddChat removes the oldest message once the count reaches this value. With 75, adding the
	/// 75th message drops the first, so the list settles at 74.
	/// </summary>
	int	maxEntries = 75;

	public int windowWidth = 400;
	public int windowheight = 150;

	public bool autoScroll = true;

	private Vector2 scrollPosition;
	
	/// <summary>
	/// A null value means the display name has not been resolved yet. getDisplayName can leave it
	/// null when there is no owner user or name provider, so later reads retry the lookup.
	/// </summary>
	string inputPrefix = null;
	string inputPrefixNormalised = null;

	public GUIStyle ownerMessageStyle;
	public GUIStyle othersMessageStyle;
	public GUIStyle serverMessageStyle;
	public GUIStyle ownerGlobalMessageStyle;
	public GUIStyle othersGlobalMessageStyle;
	/// <summary>
	/// Built in Start from the five public styles, in the fixed order listed there.
	/// </summary>
	GUIStyle[] messageStyles;

	public bool newMessages = false;
	readonly List<ChatMessage> messages = new List<ChatMessage>();

	public ChatUIData chatUIData = new ChatUIData();

#region Messaging
	void Awake()
	{
		// Starting disabled keeps OnEnable, and with it the state-change subscription and Update's
		// toggle key, inactive until a server connection exists.
		enabled = false;
	}

	void uLink_OnConnectedToServer()
	{
		// Receive chat messages
		enabled = true;
	}

	void OnEnable()
	{
		ClientApplication.OnClientApplicationStateChanged += OnClientStateChanged;
	}

	void OnDisable()
	{
		// Mirrors the subscription in OnEnable so a disabled or destroyed chat stops receiving
		// state changes.
		ClientApplication.OnClientApplicationStateChanged -= OnClientStateChanged;
	}
#endregion

	void Start()
	{
		messageStyles = new GUIStyle[]
		{
			ownerMessageStyle,
			othersMessageStyle,
			serverMessageStyle,
			ownerGlobalMessageStyle,
			othersGlobalMessageStyle
		};

		// Runs after messageStyles is built and fills the fresh log with the welcome and help
		// messages.
		ResetChat();
	}

	void Update()
	{
		if (Input.GetKeyDown(toggleKey))
		{
			isVisible = !isVisible;
		}
	}
		
	public string DisplayName()
	{
		if (inputPrefix == null)
			getDisplayName();
		return inputPrefix;
	}

	public string DisplayNameNormalised()
	{
		if (inputPrefixNormalised == null)
			getDisplayName();
		return inputPrefixNormalised;
	}

	/// <summary>
	/// Finds the DisplayNameProviderClient under the owner user's root object and caches its plain
	/// and normalised names. If either lookup fails, the cache stays as it was.
	/// </summary>
	void getDisplayName()
	{
		NetworkUserClient client = NetworkUserSingleton.instance.OwnerNetworkUser;
		DisplayNameProviderClient player = null;
		if (client)
			player = client.transform.root.GetComponentInChildren<DisplayNameProviderClient>();
		if (player)
		{
			inputPrefix = player.displayName.DisplayNamePlain;
			inputPrefixNormalised = player.displayName.DisplayNameNormalised;
		}
	}

	void OnClientStateChanged(ClientApplication.ClientState state)
	{
		if (state == ClientApplication.ClientState.LOGIN_SCREEN)
		{
			ResetChat();
		}
	}

	void ResetChat()
	{
		// tabGlobal means every message, so this empties the whole log before the welcome text is
		// re-added.
		ClearChat(ChatFilter.tabGlobal);
		
		chatUIData = new ChatUIData();

		// Reset prefix (in case it's changed while in the menu)
		inputPrefix = null;
		inputPrefixNormalised = null;

		// Only the first two help messages show in the global tab. The group, system and info ones
		// pass true to stay out of it.
		AddChat(new ChatMessage(null, null, Faction.UNKNOWN, TextManager.Text(TextID.ChatBoxWelcomeMessage) + "\n", TextType.server, ChatFilter.tabGlobal, ChatModifier.Global, SystemMessageType.All, false));
		AddChat(new ChatMessage(null, null, Faction.UNKNOWN, TextManager.Text(TextID.ChatBoxCommandHelpList), TextType.server, ChatFilter.tabGlobal, ChatModifier.Global, SystemMessageType.All, false));
		AddChat(new ChatMessage(null, null, Faction.UNKNOWN, TextManager.Text(TextID.ChatBoxGroupHelpList), TextType.server, ChatFilter.tabGroup, ChatModifier.Global, SystemMessageType.All, true));
		AddChat(new ChatMessage(null, null, Faction.UNKNOWN, TextManager.Text(TextID.ChatBoxNotificationsHelpList), TextType.server, ChatFilter.tabSystem, ChatModifier.Global, SystemMessageType.All, true));
		AddChat(new ChatMessage(null, null, Faction.UNKNOWN, TextManager.Text(TextID.ChatBoxInformationHelpList), TextType.server, ChatFilter.tabInfo, ChatModifier.Global, SystemMessageType.All, true));
	}

	public void ClearChat(ChatFilter channel)
	{
		// For tabGlobal, every message's game object is destroyed and the whole list is cleared.
		// For any other channel, only messages with that filter are destroyed and removed.
		if (channel == ChatFilter.tabGlobal)
		{
			foreach(ChatMessage mes in messages)
				if (mes.gameObject != null)
					UnityObjectUtility.Destroy(mes.gameObject);

			messages.Clear();
		}
		else
		{
			foreach(ChatMessage mes in messages)
				if (mes.gameObject != null && mes.filter == channel)
					UnityObjectUtility.Destroy(mes.gameObject);

			messages.RemoveAll(mes => (mes.filter == channel));
		}
	}


	void AddChat(ChatMessage message)
	{
		messages.Add(message);
		if (autoScroll)
		{
			// The scroll position is set past any real offset so that, once clamped by the scroll
			// view, the newest message is in view.
			scrollPosition.y = float.MaxValue;
		}

		newMessages = true;

		// Only one message is removed per add, so the count stays just under maxEntries.
		if (messages.Count >= maxEntries)
		{
			ChatMessage oldMessage = messages.ElementAt(0);

			if (oldMessage.gameObject != null)
				UnityObjectUtility.Destroy(oldMessage.gameObject);
			messages.RemoveAt(0);
		}
	}

	[RPC]
	void SendChat(string user, string message, ChatModifier mods, uLink.NetworkMessageInfo info)
	{
		Logger.InfoFormat(GameEngineLog.CHAT, "SendChat: {0}: {1} ({2})", user, message, mods);

		TextType style = TextType.others;
		// A sender named Server, in any letter case, gets the server style. A sender matching the
		// first login data value gets the owner style, and anyone else gets the others style. All
		// such messages go to the global tab with the modifiers the sender chose.
		if (user.Equals(serverName, StringComparison.OrdinalIgnoreCase))
		{
			style = TextType.server;
		}
		else if (uLink.Network.loginData.Length > 0 && user.Equals(uLink.Network.loginData[0].ToString(), StringComparison.OrdinalIgnoreCase))
		{
			style = TextType.owner;
		}

		AddChat(new ChatMessage(user, null, Faction.UNKNOWN, message, style, ChatFilter.tabGlobal, mods, SystemMessageType.All, false));
	}

	public void ExternalSendChat(string message)
	{
		// Truncating before the prefix check means a group message keeps at most 497 characters of
		// text.
		if (message.Length > MaxMessageLength)
			message = message.Substring(0, MaxMessageLength);

		ChatModifier mods = ChatModifier.None;

		// Send group chat
		if (!uLink.Network.isServer && message.StartsWith("/g "))
		{
			mods |= ChatModifier.Group;
			message = message.Substring("/g ".Length);
		}

		if (inputPrefix == null)
			getDisplayName();

		Logger.InfoFormat(GameEngineLog.CHAT, "sending external chat message: {0}: {1} ({2})", inputPrefix, message, mods);

		// The cached display name is sent as the user, and it may still be null if the lookup
		// failed.
		networkView.RPC("SendChat", uLink.NetworkPlayer.server, inputPrefix, message, mods);
	}

	public void LocalSystemMessage(string message, string target = null, SystemMessageType insert = default(SystemMessageType))
	{
		Logger.DebugFormat(GameEngineLog.CHAT, "LocalSystemMessage: {0}", message);

		// The target argument fills the sender slot of the message, which is placed in the system
		// tab.
		AddChat(new ChatMessage(target, null, Faction.UNKNOWN, message, TextType.server, ChatFilter.tabSystem, ChatModifier.Global, insert, false));
	}

	public void LocalPrivateMessage(string senderName, string targetName, string message)
	{
		Logger.DebugFormat(GameEngineLog.CHAT, "LocalPrivateMessage from {0} to {1}: {2}", senderName, targetName, message);

		// A message is styled as the owner's when the sender equals the cached display name, and
		// as others' otherwise.
		AddChat(new ChatMessage(senderName, targetName, Faction.UNKNOWN, message, senderName == DisplayName() ? TextType.owner : TextType.others, ChatFilter.tabPrivate, ChatModifier.Global, SystemMessageType.All, false));
	}

	public void LocalChatMessage(string senderName, string targetName, string message, TextType type, ChatFilter filter)
	{
		Logger.DebugFormat(GameEngineLog.CHAT, "LocalChatMessage: {0}: {1}", senderName, message);

		AddChat(new ChatMessage(senderName, targetName, Faction.UNKNOWN, message, senderName == DisplayName() ? TextType.owner : TextType.others, filter, ChatModifier.Global, SystemMessageType.All, false));
	}

	public void LocalInterFactionMessage(string senderName, string targetName, Faction sendersFaction, string message, TextType type, ChatFilter filter)
	{
		Logger.DebugFormat(GameEngineLog.CHAT, "InterFactionChatMessage: {0} {1}: {2}", sendersFaction, senderName, message);

		AddChat(new ChatMessage(senderName, targetName, sendersFaction, message, senderName == DisplayName() ? TextType.owner : TextType.others, filter, ChatModifier.Global, SystemMessageType.All, false));
	}

	public void LocalMessage(string senderName, string targetName, string message, TextType type, ChatFilter filter)
	{
		Logger.DebugFormat(GameEngineLog.CHAT, "LocalMessage: {0}", message);

		// Unlike the other Local* methods, this one uses the caller's text type as given.
		AddChat(new ChatMessage(senderName, targetName, Faction.UNKNOWN, message, type, filter, ChatModifier.Global, SystemMessageType.All, false));
	}

	public void LocalMentorMessage(string title, Faction faction, string message)
	{
		Logger.DebugFormat(GameEngineLog.CHAT, "LocalMentorMessage: {0}: {1}", title, message);

		// The title takes the sender slot, and the message goes only to the info tab with the
		// global tab suppressed.
		AddChat(new ChatMessage(title, null, faction, message, TextType.server, ChatFilter.tabInfo, ChatModifier.Global, SystemMessageType.All, true));
	}

	public void SetTyping(bool typing)
	{
		// Both arrays must be non-null. Listed components are switched on or off together with the
		// typing state.
		isTyping = typing;

		foreach (MonoBehaviour mono in enableWhenTyping)
			mono.enabled = typing;
		foreach (MonoBehaviour mono in disableWhenTyping)
			mono.enabled = !typing;
	}

	public List<ChatMessage> GetMessages()
	{
		// This returns the live list, not a copy, so callers see later additions and removals.
		// Reading it marks all messages as seen.
		newMessages = false;
		return messages;
	}
}

/// <summary>
/// One chat entry. Its data is fixed at construction, while gameObject, suppressGlobalTab and color
/// stay writable. Chat destroys gameObject when it removes the entry.
/// </summary>
public class ChatMessage
{
	public GameObject		gameObject;
	public string 			fromString { get; private set; } // senderName
	public string 			targetString { get; private set; }
	public string 			text { get; private set; }
	public Faction 			faction { get; private set; }
	public TextType 		type { get; private set; }
	public ChatFilter 		filter { get; private set; } // channel
	public ChatModifier 	mods { get; private set; }
	public SystemMessageType 		sysMsgType { get; private set; }
	public bool				suppressGlobalTab;

	public string 			color;

	public ChatMessage( string _senderName, string _targetName, Faction _faction, string _message, TextType _type, ChatFilter _channel, ChatModifier _mods, SystemMessageType _sysMsgType, bool _suppressGlobalTab )
	{
		fromString = _senderName;
		targetString = _targetName;
		faction = _faction;
		text = _message;
		type = _type;
		filter = _channel;
		mods = _mods;
		sysMsgType = _sysMsgType;
		suppressGlobalTab = _suppressGlobalTab;
	}
}
