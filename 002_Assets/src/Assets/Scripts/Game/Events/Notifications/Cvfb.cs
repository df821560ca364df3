global using UIAFKHangarConfirmationEvent = Assets.Scripts.Game.Events.Notifications.Cvfb;
global using HangarConfirmation = Assets.Scripts.Game.Events.Notifications.Cvfb;
namespace Assets.Scripts.Game.Events.Notifications
{
	/// <summary>
	/// Notification event carrying a title and detail text.
	/// </summary>
	public class Cvfb : TUUIEvent
	{
		public string title;

		public string details;
	}
}
