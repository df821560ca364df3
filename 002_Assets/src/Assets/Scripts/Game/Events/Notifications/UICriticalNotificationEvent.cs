/*
 * Critical notification carrying text, a priority and a duration, plus a flag that asks for
 * removal instead of display.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class UICriticalNotificationEvent : TUUIEvent
	{
		public string text;

		public TUUICriticalNotifications.notificationPriority priority;

		public float duration;

		public bool removeNotification;
	}
}
