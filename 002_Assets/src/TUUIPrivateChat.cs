/*
 * Manages the private chat tab list inside the chat window, backed by the shared ChatUIData taken
 * from IGameUI.GetChat(). Each Chat.PrivateChatTab is paired with a TUUIPrivateChatComponent
 * instantiated from tabPrefab, and the two hold references to each other. Incoming messages go
 * through UpdateTab, which either bumps unread counts or creates a tab through NewTab. Switching,
 * refreshing and closing change the selected tab and adjust unreadCountPrivate by each tab's own
 * unread count. Start rebuilds widgets for tabs already stored in ChatUIData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TUUIPrivateChat : MonoBehaviour
{
    public GameObject tabPrefab;

    public TUUIChat chatComponent;

    public GameObject	tabList;
    public UITable		table;
    public UIScrollBar	scrollBar;
    public UIScrollView	scrollPanel;
    public UIPanel		clippingPanel;
    public UIWidget		hiddenPrefab;

    public UILabel		unreadCountLabelPrivate;

    public GameObject	helpTextPrivate;
    public GameObject	privateFrame;

    protected ChatUIData	chatUIData;
    private bool				firstRun = true;
    
    /// <summary>
    /// Creates a new widget for each stored tab and rebinds tab.prefab to it. Tabs with no unreads
    /// hide their icon.
    /// </summary>
    private void Start()
    {
        chatUIData = IGameUI.GetChat().chatUIData;

        if (chatUIData.privateChatTabs.Count > 0)
        {
            foreach (Chat.PrivateChatTab tab in chatUIData.privateChatTabs)
            {
                GameObject		newList = NGUITools.AddChild(tabList, tabPrefab);
                TUUIPrivateChatComponent newComponent = newList.GetComponent<TUUIPrivateChatComponent>();
                
                tab.prefab				= newComponent;
                newComponent.privateChat= this;
                newComponent.tab		= tab;
                SetLabelTextTruncated(newComponent.playerName, newComponent.widthGuide.width, tab.name);

                if (tab.unreadCount <= 0)
                {
                    newComponent.unreadIcon.enabled = false;
                }
            }

            UpdateUnread();
        }
        
        // Once any tab has been created, the frame replaces the help text.
        if (chatUIData.helpTextClearedPrivate)
		{
			privateFrame.SetActive(true);
			helpTextPrivate.SetActive(false);
		}
    }

    private void Update()
    {

    }

    /// <summary>
    /// Highlights the selected tab by swapping background alphas, re-lays out the table and
    /// refreshes the scrollbars. The scroll position is reset on the first call, and afterwards
    /// only when resetScroll is true.
    /// </summary>
    private void UpdateList(bool resetScroll)
    {
        if (table)
        {
            foreach (Chat.PrivateChatTab tab in chatUIData.privateChatTabs)
            {
                if (tab == chatUIData.selectedPrivateTab)
                {
                    tab.prefab.background.alpha = 0;
                    tab.prefab.backgroundSelected.alpha = 1;
                }
                else
                {
                    tab.prefab.background.alpha = 1;
                    tab.prefab.backgroundSelected.alpha = 0;
                }

                tab.prefab.widget.alpha = 1;
            }

            table.Reposition();
            scrollPanel.UpdateScrollbars(true);
            if (firstRun)
            {
                scrollPanel.UpdatePosition();
                firstRun = false;
            }
            else if (resetScroll)
            {
                scrollPanel.UpdatePosition();
            }
        }
    }

    /// <summary>
    /// If the named tab is the one currently visible (private filter, selected, chat not hidden by
    /// timeout), it is only marked to keep. Otherwise an existing tab gains an unread unless
    /// echoed, and an unknown name creates a new tab.
    /// </summary>
    public void UpdateTab(string tabName, bool echoed)
    {
        if (chatUIData.currentTab == ChatFilter.tabPrivate && chatUIData.selectedPrivateTab != null && chatUIData.selectedPrivateTab.name == tabName && !chatComponent.timeoutHidden)
        {
            chatUIData.selectedPrivateTab.keepIfUserOffline = true;
            
            return;
        }

        foreach (Chat.PrivateChatTab tab in chatUIData.privateChatTabs)
        {
            if (tab.name == tabName)
            {
                tab.keepIfUserOffline = true;
                
                if (!echoed)
                {
                    IncrementUnread();
                    tab.unreadCount++;
                    tab.prefab.unreadIcon.enabled = true;
                }
                return;
            }
        }

        NewTab(tabName, echoed);
    }

    /// <summary>
    /// A non-echoed tab starts with one unread and survives its user going offline. An echoed tab
    /// starts with no unreads and can be closed by SetUserOffline.
    /// </summary>
    public void NewTab(string tabName, bool echoed)
    {
        Chat.PrivateChatTab	tab = new Chat.PrivateChatTab();
        GameObject			newList		= NGUITools.AddChild(tabList, tabPrefab);
        TUUIPrivateChatComponent		newComponent= newList.GetComponent<TUUIPrivateChatComponent>();

        tab.name					= tabName;
        newComponent.privateChat	= this;
        newComponent.tab			= tab;
        SetLabelTextTruncated(newComponent.playerName, newComponent.widthGuide.width, tabName);

        if (!echoed)
        {
            IncrementUnread();
            tab.unreadCount				= 1;
            tab.keepIfUserOffline		= true;
        }
        else
        {
            newComponent.unreadIcon.enabled = false;
        }
        
        tab.prefab					= newComponent;
        chatUIData.privateChatTabs.Add(tab);
        
        // The first tab ever created swaps the help text for the frame and, if the private filter
        // is showing, unhides the private list.
        if (!chatUIData.helpTextClearedPrivate)
		{
			privateFrame.SetActive(true);
			helpTextPrivate.SetActive(false);
			chatUIData.helpTextClearedPrivate = true;
			
			if( chatUIData.currentTab == ChatFilter.tabPrivate )
			{
				chatComponent.HidePrivateList( false );
			}
		}

        // A new tab becomes selected when none is selected. If the private view is open,
        // RefreshTab then clears its unread again. For example, a total of 3 rises to 4 for the
        // non-echoed tab and drops back to 3.
        if (chatUIData.selectedPrivateTab == null)
        {
            chatUIData.selectedPrivateTab = tab;

            if (chatUIData.currentTab == ChatFilter.tabPrivate)
            {
                RefreshTab(false);
                chatComponent.RenderList(true);
            }
            else
            {
                UpdateList (false);
            }
        }
        else
        {
            UpdateList(false);
        }
    }

    /// <summary>
    /// Subtracts the tab's unreads from the total and destroys its widget. If the closed tab was
    /// selected, its neighbour is selected instead; when no tabs remain, the chat switches to the
    /// global filter.
    /// </summary>
    public void CloseTab(Chat.PrivateChatTab tab)
    {
        chatUIData.unreadCountPrivate -= tab.unreadCount;
        UpdateUnread();

        // The index is read before removal so that the same position picks the neighbour. For
        // example, closing index 2 of 3 leaves 2 tabs, and Math.Min(2, 1) selects index 1.
        int tabIndex = chatUIData.privateChatTabs.IndexOf(tab);

        chatUIData.privateChatTabs.Remove(tab);
        NGUITools.Destroy(tab.prefab.gameObj);
        
        if (tab == chatUIData.selectedPrivateTab)
        {
            if (chatUIData.privateChatTabs.Count <= 0)
            {
                chatUIData.selectedPrivateTab	= null;
                chatComponent.changeTab(ChatFilter.tabGlobal, false, false);
            }
            else
            {
                chatUIData.selectedPrivateTab	= chatUIData.privateChatTabs[Math.Min(tabIndex, chatUIData.privateChatTabs.Count - 1)];
                chatComponent.RenderList(true);
                RefreshTab(true);
                return;
            }
        }

        UpdateList(true);
    }



    /// <summary>
    /// Destroys every tab widget, then clears the list and the selection and zeroes the unread
    /// total.
    /// </summary>
    public void CloseAll()
    {
        foreach (Chat.PrivateChatTab tab in chatUIData.privateChatTabs)
        {
            NGUITools.Destroy(tab.prefab.gameObj);
        }

        chatUIData.privateChatTabs.Clear();
        chatUIData.selectedPrivateTab	= null;
        chatUIData.unreadCountPrivate	= 0;
        
        UpdateUnread();
        UpdateList(true);
    }

    /// <summary>
    /// Only the first tab with this exact name is considered, and it is closed only when it is not
    /// marked to keep.
    /// </summary>
    public void SetUserOffline(string userName)
    {
        foreach (Chat.PrivateChatTab tab in chatUIData.privateChatTabs)
        {
            if (tab.name == userName)
            {
                if (tab.keepIfUserOffline)
                {
                    return;
                }
                else
                {
                    CloseTab(tab);
                }

                return;
            }
        }
    }

    /// <summary>
    /// Returns false when no tab's name equals the given name.
    /// </summary>
    public bool SwitchTabByName(string name)
    {
        foreach (Chat.PrivateChatTab tab in chatUIData.privateChatTabs)
        {
            if (tab.name == name)
            {
                SwitchTab(tab);
                return true;
            }
        }

        return false;
    }

    public void SwitchTab(Chat.PrivateChatTab tab)
    {
        chatUIData.selectedPrivateTab = tab;
        RefreshTab(false);
        chatComponent.RenderList(true);
    }

    /// <summary>
    /// Subtracts the selected tab's unreads from the total and zeroes them. The list is redrawn
    /// only when the tab has a widget.
    /// </summary>
    public void RefreshTab(bool preserveScrollPosition)
    {
        if (chatUIData != null && chatUIData.selectedPrivateTab != null)
        {
            chatUIData.unreadCountPrivate -= chatUIData.selectedPrivateTab.unreadCount;
            UpdateUnread();
            chatUIData.selectedPrivateTab.unreadCount = 0;
            
            if (chatUIData.selectedPrivateTab.prefab != null)
            {
                chatUIData.selectedPrivateTab.prefab.unreadIcon.enabled = false;
                UpdateList (preserveScrollPosition);
            }
        }
    }

    /// <summary>
    /// Raises only the total; callers bump the tab's own count. The private message sound plays
    /// only when message sounds are enabled.
    /// </summary>
    public void IncrementUnread()
    {
        chatUIData.unreadCountPrivate++;
        UpdateUnread();

        Logging.Logger.Info( UILog.CHAT, "Updating private unread count, sounds enabled = " + chatUIData.optionMessageSounds );

        if( chatUIData.optionMessageSounds )
        {
            Logging.Logger.Info( UILog.CHAT, "Triggering incoming private message sound." );
            AudioManager.PostEvent("GUI/Notification/PrivateMessage");
        }
    }

    /// <summary>
    /// A total of zero shows an empty label instead of 0.
    /// </summary>
    public void UpdateUnread()
    {
        if (chatUIData.unreadCountPrivate == 0)
        {
            unreadCountLabelPrivate.text = string.Empty;
        }
        else
        {
            unreadCountLabelPrivate.text = chatUIData.unreadCountPrivate.ToString();
        }
    }

    public string CurrentTab()
    {
        if (chatUIData.selectedPrivateTab != null)
        {
            return chatUIData.selectedPrivateTab.name;
        }

        return string.Empty;
    }

    /// <summary>
    /// Falls back to the first tab when none is selected, and does nothing when there are no tabs.
    /// </summary>
    public void Open()
    {
        if (chatUIData.selectedPrivateTab == null)
        {
            if (chatUIData.privateChatTabs.Count <= 0)
            {
                return;
            }

            chatUIData.selectedPrivateTab = chatUIData.privateChatTabs[0];
        }
        
        RefreshTab(false);
    }
    
	/// <summary>
	/// UpdateNGUIText loads the label's font settings into NGUIText, so CalculatePrintedSize
	/// measures in that font. Text that is too wide loses one trailing character at a time until
	/// the rest plus the dots is narrower than maxWidth. For example, Commander might become
	/// Comman... at that point. If even the dots alone don't fit, the label ends up empty.
	/// </summary>
	void SetLabelTextTruncated(UILabel label, float maxWidth, string text)
	{
		label.text = text;
		label.UpdateNGUIText ();
        
        float width = NGUIText.CalculatePrintedSize(text).x;
		const string dots = "...";
        float mfloat = NGUIText.CalculatePrintedSize(dots).x;
        
		if (width > maxWidth) 
		{
			string trunc = text;

			for (int i = text.Length; i > 0; i--)
			{
				trunc = trunc.Substring(0, trunc.Length - 1);

				width = NGUIText.CalculatePrintedSize(trunc).x + mfloat;

				if (width < (float)maxWidth)
				{
					trunc += dots;

					break;
				}
			}

			label.text = trunc;
		}
	}
}
