/*
 * Carries one bool, active, which stays false unless the sender sets it.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UISetTimerActiveEvent : TUUIEvent
	{
		public bool active;
	}
}
