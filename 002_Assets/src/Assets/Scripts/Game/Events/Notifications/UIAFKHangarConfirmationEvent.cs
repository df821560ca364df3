/*
 * Carries two strings, a title and its details, as a TUUIEvent.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class UIAFKHangarConfirmationEvent : TUUIEvent
	{
		public string title;

		public string details;
	}
}
