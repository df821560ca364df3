/*
 * Toast that adds an inviter name to the shared options; two other invite events derive from it.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class ToastPopUpInviteData : TUEventToastPopUp
	{
		public string inviter;
	}
}
