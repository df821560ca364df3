/*
 * Event carrying the title and detail strings for a server shutdown warning.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class UIAFKServerShutdownWarningEvent : TUUIEvent
	{
		public string title;

		public string details;
	}
}
