/*
 * Holds the chat window's state and user options as public fields with defaults. This covers the
 * current and saved tab, private tabs, slash-command targets, per-tab unread counters and welcome
 * flags, and the settings for sounds, transparency and auto-hide. The global alias lets other
 * files call it ChatUIData.
 */
global using ChatUIData = TUUIChatData;
using System.Collections.Generic;
using static Chat;

public class TUUIChatData
{
	public ChatFilter currentTab = ChatFilter.tabGlobal;

	public ChatFilter savedTab;

	public PrivateChatTab selectedPrivateTab;

	public List<PrivateChatTab> privateChatTabs = new List<PrivateChatTab>();

	public string lastSlashTarget = string.Empty;

	public string lastPMFrom = string.Empty;

	public int unreadCountGlobal;

	public int unreadCountGroup;

	public int unreadCountSystem;

	public int unreadCountInfo;

	public int unreadCountPrivate;

	public bool updateSinceWelcomeGlobal;

	public bool updateSinceWelcomeGroup;

	public bool updateSinceWelcomeSystem;

	public bool updateSinceWelcomeInfo;

	public ChatFilter lastSlashFilter;

	public TUUIChat.promptTypes lastPromptType;

	public bool helpTextClearedPrivate;

	public bool ignoreNextCursorLock = false;

	public bool optionMessageSounds = true;

	public bool optionAutoTransparency = true;

	public float optionAutoHideDelay = 10f;

	public TUUIChat.autoReveal optionAutoReveal = TUUIChat.autoReveal.anyTab;
}
