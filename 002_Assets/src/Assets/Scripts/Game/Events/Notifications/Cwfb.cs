global using UIAFKServerShutdownWarningEvent = Assets.Scripts.Game.Events.Notifications.Cwfb;
global using ServerShutdownWarning = Assets.Scripts.Game.Events.Notifications.Cwfb;
namespace Assets.Scripts.Game.Events.Notifications
{
	/// <summary>
	/// Notification with a title and details, as a distinct dispatch type.
	/// </summary>
	public class Cwfb : TUUIEvent
	{
		public string title;

		public string details;
	}
}
