/*
 * Opens the right-click menu for one chat line. Start copies the sender name from the linked
 * message. On a right click, own messages, Info-tab messages and blank names are ignored.
 * Otherwise, the menu labels are written to DataStore under ChatRightClick keys, and a
 * ChatRightClick tooltip event carrying dataStoreStrings is dispatched with this object as
 * initiator.
 */
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class TUUIChatRightClickMessageReciever : MonoBehaviour
{
	public void OnChatRightClick()
	{
		if (this.message.message.type == TextType.owner || this.message.message.filter == ChatFilter.tabInfo || this.playerName.IsNullOrWhiteSpace())
		{
			return;
		}
		DataStore.instance.SetValue<string>("ChatRightClick.PlayerName", this.playerName);
		DataStore.instance.SetValue<string>("ChatRightClick.AddFriend", string.Format(TextManager.Text(TextID.ChatBoxFriendPlayer), this.playerName));
		DataStore.instance.SetValue<string>("ChatRightClick.GroupInvite", "Group Invite " + this.playerName);
		DataStore.instance.SetValue<string>("ChatRightClick.Message", "Message " + this.playerName);
		DataStore.instance.SetValue<string>("ChatRightClick.Ignore", string.Format(TextManager.Text(TextID.ChatBoxIgnorePlayer), this.playerName));
		DataStore.instance.SetValue<string>("ChatRightClick.ReportPlayer", string.Format(TextManager.Text(TextID.ChatBoxReportPlayer), this.playerName));
		DataStore.instance.SetValue<string>("ChatRightClick.Cancel", "Cancel");
		TUUITooltipSceneEvent showTooltipEvent = new TUUITooltipSceneEvent();
		showTooltipEvent.tooltipSceneID = 0;
		showTooltipEvent.initiator = base.gameObject;
		showTooltipEvent.type = PopupStyle.ChatRightClick;
		showTooltipEvent.dataStoreStrings = this.dataStoreStrings;
		showTooltipEvent.m_xOffset = 100;
		showTooltipEvent.m_yOffset = 0;
		showTooltipEvent.show = true;
		EventDispatcher.instance.DispatchEvent(showTooltipEvent, true);
	}

	public void Start()
	{
		// The name is read only once, so message must be linked before Start runs; later changes
		// to the message are not picked up.
		this.playerName = this.message.message.fromString;
	}

	public TUUIChatMessage message;

	public string playerName;

	public string[] dataStoreStrings;
}
