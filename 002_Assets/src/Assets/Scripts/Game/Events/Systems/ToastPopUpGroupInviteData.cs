/*
 * Invite toast that adds a GroupingUserClient to the inviter name and the toast options.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class ToastPopUpGroupInviteData : ToastPopUpInviteData
	{
		public GroupingUserClient groupingUser;
	}
}
