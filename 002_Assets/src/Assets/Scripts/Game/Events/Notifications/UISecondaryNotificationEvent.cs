/*
 * Notification event carrying text, a state flag, a duration, a faction and a priority level.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class UISecondaryNotificationEvent : TUUIEvent
	{
		public string text;

		public bool state;

		public int duration;

		public Faction faction;

		public TUUINotification.PriorityLevel priority;
	}
}
