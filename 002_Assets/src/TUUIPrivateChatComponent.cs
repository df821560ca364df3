/*
 * Widget for one private chat tab, linked to its Chat.PrivateChatTab and to the owning
 * TUUIPrivateChat. CloseTab and SwitchTab forward the linked tab to that owner.
 */
using UnityEngine;

public class TUUIPrivateChatComponent : MonoBehaviour
{
    /// <summary>
    /// TUUIPrivateChat destroys this object when the tab closes.
    /// </summary>
    public GameObject gameObj;
    public UIWidget widget;
    public UIWidget background;
    public UIWidget backgroundSelected;
    public UIWidget widthGuide;
    public UILabel playerName;
    public UISprite unreadIcon;
    public TUUIAnchorPixelOffset anchor;
    
    public Chat.PrivateChatTab tab;

    public TUUIPrivateChat privateChat;

    private void Start()
    {
    }

    private void Update()
    {

    }

    public void CloseTab()
    {
        privateChat.CloseTab(tab);
    }

    public void SwitchTab()
    {
        privateChat.SwitchTab(tab);
    }
}
