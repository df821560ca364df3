/*
 * Event pairing a ContextTrigger with an interaction duration in seconds.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class InteractStartEvent : TUUIEvent
	{
		public ContextTrigger contextTriggerComponent;

		public float duration;
	}
}
