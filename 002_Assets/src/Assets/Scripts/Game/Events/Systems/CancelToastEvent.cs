/*
 * Holds one TUUIChat.promptTypes value, named type, for the event's listeners.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class CancelToastEvent : TUUIEvent
	{
		public TUUIChat.promptTypes type;
	}
}
