/*
 * Invite toast that adds a UIFriendsList reference to the inviter name and the toast options.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class TUEventFriendListInviteToastPopUp : ToastPopUpInviteData
	{
		public UIFriendsList friendsList;
	}
}
