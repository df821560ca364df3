/*
 * Notification event with the same five fields as the secondary form, distinguished only by its
 * type.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class UITertiaryNotificationEvent : TUUIEvent
	{
		public string text;

		public bool state;

		public int duration;

		public Faction faction;

		public TUUINotification.PriorityLevel priority;
	}
}
