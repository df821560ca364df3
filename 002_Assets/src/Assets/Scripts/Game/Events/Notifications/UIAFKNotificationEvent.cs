/*
 * AFK kick notification carrying a title, details, a kick type, the time until the kick, and the
 * current time.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class UIAFKNotificationEvent : TUUIEvent
	{
		public string title;

		public string details;

		public NetworkKick.KickType type;

		public float timeTillKick;

		public float currentTime;
	}
}
