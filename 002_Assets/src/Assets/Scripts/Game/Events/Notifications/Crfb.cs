global using UICriticalNotificationEvent = Assets.Scripts.Game.Events.Notifications.Crfb;
namespace Assets.Scripts.Game.Events.Notifications
{
	/// <summary>
	/// Critical notification. removeNotification asks for removal rather than display.
	/// </summary>
	public class Crfb : Cueb
	{
		public string text;

		public TUUICriticalNotifications.notificationPriority priority;

		public float duration;

		public bool removeNotification;
	}
}
