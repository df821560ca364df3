/*
 * Joins the game's Chat object to the chat window and the player's messaging components. Awake
 * fills the slash-command table, and Start attaches the message handlers now or when the network
 * user becomes ready; OnDestroy detaches the same handlers. Incoming messages go into
 * chatComponent through its Local methods. Update then watches chatComponent.newMessages to show
 * the window again and rebuild the lines, and hides the window after the auto-hide delay. SendChat
 * reads what the player typed, picks a channel and target, and sends the line. The shared state is
 * chatComponent.chatUIData, which holds the current and saved tab, the unread counts, the last
 * private partners and the options.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chat window: shows the lines of the current tab, sends what the player types to the channel
/// of that tab (or of a slash command), and fades out after a while without new lines.
/// </summary>
public class TUUIChat : MonoBehaviour
{
    /// <summary>Which new lines bring a hidden chat window back.</summary>
    public enum autoReveal
    {
        /// <summary>
        /// Update only checks for never, so anyTab and currentTab both bring the window back on any
        /// new line.
        /// </summary>
        anyTab,
        currentTab,
        never,
    }

    /// <summary>Seconds without a new line before the window hides; OFF keeps it shown.</summary>
    public enum AutohideChatTimes
    {
        /// <summary>
        /// Each value is its own number of seconds. A delay of 0 never passes Update's delay &gt; 0
        /// test, so the window stays shown.
        /// </summary>
        OFF = 0,
        TEN_SECONDS = 10,
        THIRTY_SECONDS = 30,
        SIXTY_SECONDS = 60,
    }

    /// <summary>Which invitation a prompt in the chat answers.</summary>
    public enum promptTypes
    {
        none,
        friend,
        group,
    }

    /// <summary>The game's chat (its lines and the sending to the server).</summary>
    public Chat chatComponent;

    public GroupingUserClient groupingUser;

    public TUUIPrivateChat privateChat;

    /// <summary>Parent of the line widgets, and the prefab of one line.</summary>
    public UITable messageTable;
    public GameObject messagePrefab;

    /// <summary>Faded out while the window is hidden.</summary>
    public UIPanel panel;

    /// <summary>
    /// Hex colour strings without a leading '#'. RenderList gives one to each message according to
    /// its TextType.
    /// </summary>
    public string ownerColor = "ffffff";
    public string othersColor = "c8c8c8";
    public string serverColor = "ffe000";

    /// <summary>Chat commands by the word after the slash.</summary>
    public Dictionary<string, List<Cax>> chatCommandDictionary = new Dictionary<string, List<Cax>>();

    /// <summary>True while the window is faded out for lack of new lines.</summary>
    public bool timeoutHidden;

    /// <summary>
    /// Time.time of the last send or the last show or hide, and the auto-hide countdown starts from
    /// it. Incoming lines only reset it when they bring back a hidden window.
    /// </summary>
    private float lastActivity;

    /// <summary>The network user whose messaging components the window listens to.</summary>
    private NetworkUserClient messagingUser;

    private void Awake()
    {
        // Each call maps all of its words to one command; the first word is the one named in the
        // help entry.
        AddCommand(ChatFilter.tabGroup, "g", "group", "p", "party");
        AddCommand(ChatFilter.tabPrivate, "w", "whisper", "pm", "tell");
        AddCommand(ChatFilter.tabGlobal, "s", "say", "f", "faction");
    }

    private void AddCommand(ChatFilter filter, params string[] words)
    {
        // One list is shared by every word of the group, so "w" and "tell" give the same filter.
        // Private commands show "name text" as their usage because they take a player name first.
        var list = new List<Cax> { new Cax(TextID.ChatBoxCommandHelpList, filter, words[0], filter == ChatFilter.tabPrivate ? "name text" : "text") };
        foreach (string word in words)
        {
            // The indexer overwrites, so a word repeated in a later group takes that group's
            // filter instead of throwing.
            chatCommandDictionary[word] = list;
        }
    }

    private void Start()
    {
        if (chatComponent == null)
        {
            chatComponent = IGameUI.GetChat();
        }
        lastActivity = Time.time;
        RenderList(true);
        // The network user may arrive after the window: its messages are listened for from then on.
        if (NetworkUserSingleton.instance.OwnerNetworkUser)
        {
            OnUserInstantiated(NetworkUserSingleton.instance.OwnerNetworkUser);
        }
        else
        {
            NetworkUserSingleton.OnNetworkUserReady += OnUserInstantiated;
        }
    }

    private void OnUserInstantiated(NetworkUserClient user)
    {
        // Detaching first means the handlers are attached once, even when Start calls this
        // directly or the ready event fires again.
        NetworkUserSingleton.OnNetworkUserReady -= OnUserInstantiated;
        messagingUser = user;
        groupingUser = user.GetComponent<GroupingUserClient>();
        // These five subscriptions must match the five removals in OnDestroy, which uses
        // messagingUser.
        user.GetComponent<PrivateMessaging>().OnMessage += OnPrivateMessage;
        user.GetComponent<SystemMessaging>().OnMessage += OnSystemMessage;
        user.GetComponent<GroupMessaging>().OnMessage += OnGroupMessage;
        user.GetComponent<FactionMessaging>().OnMessage += OnFactionMessage;
        user.GetComponent<InterFactionMessaging>().OnMessage += OnInterFactionMessage;
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added is allowed, which covers a user that never
        // arrived.
        NetworkUserSingleton.OnNetworkUserReady -= OnUserInstantiated;
        if (messagingUser)
        {
            messagingUser.GetComponent<PrivateMessaging>().OnMessage -= OnPrivateMessage;
            messagingUser.GetComponent<SystemMessaging>().OnMessage -= OnSystemMessage;
            messagingUser.GetComponent<GroupMessaging>().OnMessage -= OnGroupMessage;
            messagingUser.GetComponent<FactionMessaging>().OnMessage -= OnFactionMessage;
            messagingUser.GetComponent<InterFactionMessaging>().OnMessage -= OnInterFactionMessage;
        }
    }

    /// <summary>A private message gets its line and its tab, and /r answers its sender.</summary>
    private void OnPrivateMessage(string from, string to, string message)
    {
        chatComponent.LocalPrivateMessage(from, to, message);
        privateChat.UpdateTab(from, false);
        // SendChat sends /r and /reply to this name.
        chatComponent.chatUIData.lastPMFrom = from;
    }

    private void OnSystemMessage(string message, string fromString, SystemMessageType type)
    {
        chatComponent.LocalSystemMessage(message, fromString, type);
    }

    private void OnGroupMessage(string from, string message)
    {
        // Group lines go to the group tab and faction lines to the global tab, both coloured as
        // other players' text.
        chatComponent.LocalChatMessage(from, null, message, TextType.others, ChatFilter.tabGroup);
    }

    private void OnFactionMessage(string from, string message)
    {
        chatComponent.LocalChatMessage(from, null, message, TextType.others, ChatFilter.tabGlobal);
    }

    private void OnInterFactionMessage(string from, Faction faction, string message)
    {
        chatComponent.LocalInterFactionMessage(from, null, faction, message, TextType.others, ChatFilter.tabGlobalInterFaction);
    }

    private void Update()
    {
        if (chatComponent == null)
        {
            return;
        }
        if (chatComponent.newMessages)
        {
            if (timeoutHidden && chatComponent.chatUIData.optionAutoReveal != autoReveal.never)
            {
                SetHidden(false);
            }
            RenderList(false);
        }
        // For example, with lastActivity at 100 and a delay of 10, the window hides on the first
        // frame after 110. The timeoutHidden check stops it hiding again every frame.
        float delay = chatComponent.chatUIData.optionAutoHideDelay;
        if (!timeoutHidden && delay > 0f && Time.time - lastActivity > delay)
        {
            SetHidden(true);
        }
    }

    private void SetHidden(bool hidden)
    {
        timeoutHidden = hidden;
        // Resetting the time when the window is shown as well restarts the countdown from the
        // moment it comes back.
        lastActivity = Time.time;
        if (panel != null)
        {
            // Only the alpha changes, so the line widgets stay and RenderList can still rebuild
            // them while hidden.
            panel.alpha = hidden ? 0f : 1f;
        }
    }

    public ChatFilter getCurrentTab()
    {
        return chatComponent != null ? chatComponent.chatUIData.currentTab : ChatFilter.tabGlobal;
    }

    /// <summary>Shows another tab; its lines are shown again and its unread count cleared.</summary>
    public void changeTab(ChatFilter tab, bool keepHidden, bool keepUnread)
    {
        if (chatComponent == null)
        {
            return;
        }
        TUUIChatData data = chatComponent.chatUIData;
        // The previous tab is kept in savedTab before the switch.
        data.savedTab = data.currentTab;
        data.currentTab = tab;
        // Tabs with no case here, such as tabPrivate, keep their unread counts.
        if (!keepUnread)
        {
            switch (tab)
            {
                case ChatFilter.tabGlobal: data.unreadCountGlobal = 0; break;
                case ChatFilter.tabGroup: data.unreadCountGroup = 0; break;
                case ChatFilter.tabSystem: data.unreadCountSystem = 0; break;
                case ChatFilter.tabInfo: data.unreadCountInfo = 0; break;
            }
        }
        if (!keepHidden)
        {
            SetHidden(false);
        }
        // The private list appears only on the private tab, and only after its help text has been
        // cleared.
        HidePrivateList(tab != ChatFilter.tabPrivate);
        RenderList(true);
    }

    public void HidePrivateList(bool hide)
    {
        if (privateChat != null && privateChat.privateFrame != null)
        {
            privateChat.privateFrame.SetActive(!hide && chatComponent.chatUIData.helpTextClearedPrivate);
        }
    }

    /// <summary>Opens the private tab with the given player, making it if needed.</summary>
    public void SelectAndPopulatePrivate(string playerName)
    {
        if (chatComponent == null || string.IsNullOrEmpty(playerName))
        {
            return;
        }
        chatComponent.chatUIData.lastSlashTarget = playerName;
        // SwitchTabByName returns false when no tab exists for the name; a tab is then made and
        // selected.
        if (privateChat != null && !privateChat.SwitchTabByName(playerName))
        {
            privateChat.NewTab(playerName, true);
            privateChat.SwitchTabByName(playerName);
        }
        changeTab(ChatFilter.tabPrivate, false, false);
    }

    /// <summary>
    /// Sends a typed line: "/word ..." is a chat command, anything else goes to the current tab's
    /// channel. Returns true when the input should stay open (a private line still waiting for
    /// its text).
    /// </summary>
    public bool SendChat(string text)
    {
        if (chatComponent == null || string.IsNullOrEmpty(text))
        {
            return false;
        }
        lastActivity = Time.time;
        TUUIChatData data = chatComponent.chatUIData;
        ChatFilter channel = data.currentTab;
        // On the private tab the target is the selected private tab, or lastSlashTarget when there
        // is no private chat.
        string target = channel == ChatFilter.tabPrivate ? CurrentPrivateTarget() : null;

        if (text.StartsWith("/"))
        {
            // For example, "/w Alice hello there" gives space 2, word "w" and rest "Alice hello
            // there". The private branch then sets target "Alice" and text "hello there".
            int space = text.IndexOf(' ');
            string word = (space < 0 ? text.Substring(1) : text.Substring(1, space - 1)).ToLowerInvariant();
            string rest = space < 0 ? string.Empty : text.Substring(space + 1).Trim();
            // If no one has sent a private message yet, lastPMFrom is empty and the check below
            // returns false without sending.
            if (word == "r" || word == "reply")
            {
                channel = ChatFilter.tabPrivate;
                target = data.lastPMFrom;
                text = rest;
            }
            else if (chatCommandDictionary.TryGetValue(word, out List<Cax> commands) && commands.Count > 0)
            {
                channel = commands[0].filter;
                text = rest;
                if (channel == ChatFilter.tabPrivate)
                {
                    int nameEnd = rest.IndexOf(' ');
                    target = nameEnd < 0 ? rest : rest.Substring(0, nameEnd);
                    text = nameEnd < 0 ? string.Empty : rest.Substring(nameEnd + 1).Trim();
                }
            }
            else
            {
                // An unknown word shows the command help as a local line and sends nothing.
                chatComponent.LocalSystemMessage(TextManager.Text(TextID.ChatBoxCommandHelpList));
                return false;
            }
            // Any command, including /r, records its channel here.
            data.lastSlashFilter = channel;
        }

        // A name with no text, such as "/w Alice", opens that player's tab and returns true so the
        // input stays open.
        if (channel == ChatFilter.tabPrivate)
        {
            if (string.IsNullOrEmpty(target))
            {
                return false;
            }
            if (string.IsNullOrEmpty(text))
            {
                SelectAndPopulatePrivate(target);
                return true;
            }
        }
        // A command with nothing after it, such as "/g", sends nothing.
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        // A muted character's line is not sent; the hook shows the notice instead.
        if (TFUMod.Hooks.ChatMuted(this))
        {
            return false;
        }

        switch (channel)
        {
            case ChatFilter.tabGroup:
                // Group lines go out with the "/g " prefix added back; the default case sends the
                // text as it is.
                chatComponent.ExternalSendChat("/g " + text);
                break;
            case ChatFilter.tabPrivate:
                PrivateMessaging messaging = OwnerComponent<PrivateMessaging>();
                if (messaging != null)
                {
                    messaging.SendMessage(target, text);
                }
                // The sent line is also added locally under the player's own name, and the target
                // is kept for later private lines.
                data.lastSlashTarget = target;
                chatComponent.LocalPrivateMessage(chatComponent.DisplayName(), target, text);
                break;
            // If the local user has no InterFactionMessaging component, the line is dropped
            // without any notice.
            case ChatFilter.none:
            case ChatFilter.tabGlobalInterFaction:
                InterFactionMessaging interFaction = OwnerComponent<InterFactionMessaging>();
                if (interFaction != null)
                {
                    interFaction.SendInterFactionMessage(text);
                }
                break;
            default:
                chatComponent.ExternalSendChat(text);
                break;
        }
        return false;
    }

    private string CurrentPrivateTarget()
    {
        if (privateChat != null)
        {
            // The selected private tab takes priority over lastSlashTarget.
            return privateChat.CurrentTab();
        }
        return chatComponent.chatUIData.lastSlashTarget;
    }

    private static T OwnerComponent<T>() where T : Component
    {
        GameObject user = IGameUI.GetLocalUser();
        // Null when there is no local user, so the callers skip the send.
        return user != null ? user.GetComponent<T>() : null;
    }

    /// <summary>Rebuilds the line widgets for the current tab.</summary>
    public void RenderList(bool resetScroll)
    {
        if (chatComponent == null)
        {
            return;
        }
        ChatFilter tab = chatComponent.chatUIData.currentTab;
        string privateName = tab == ChatFilter.tabPrivate ? CurrentPrivateTarget() : null;
        foreach (ChatMessage message in chatComponent.GetMessages())
        {
            // The global tab shows every message not marked suppressGlobalTab, whatever its
            // filter. Other tabs show only their own filter, and the private tab also narrows to
            // messages from or to the selected player.
            bool shown = tab == ChatFilter.tabGlobal ? !message.suppressGlobalTab : message.filter == tab;
            if (shown && tab == ChatFilter.tabPrivate)
            {
                shown = message.fromString == privateName || message.targetString == privateName;
            }
            if (!shown)
            {
                // A message hidden by the current tab loses its widget; it gets a new one when a
                // later render shows it.
                if (message.gameObject != null)
                {
                    UnityEngine.Object.Destroy(message.gameObject);
                    message.gameObject = null;
                }
                continue;
            }
            // The colour is set again on every render, including messages that already have a
            // widget.
            message.color = message.type == TextType.owner ? ownerColor : message.type == TextType.server ? serverColor : othersColor;
            // A widget is made only for a message without one, so existing lines are kept and only
            // new ones are added.
            if (message.gameObject == null && messageTable != null && messagePrefab != null)
            {
                message.gameObject = NGUITools.AddChild(messageTable.gameObject, messagePrefab);
                TUUIChatMessage line = message.gameObject.GetComponent<TUUIChatMessage>();
                if (line != null)
                {
                    line.LinkPrefab(message, this);
                }
            }
        }
        if (messageTable != null)
        {
            // Asks the NGUI table to lay out its children again after lines were added or removed.
            messageTable.repositionNow = true;
        }
    }
}
