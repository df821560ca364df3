/*
 * Carries one bool, close, which stays false unless the sender sets it.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIMatchmakingProgressCloseEvent : TUUIEvent
	{
		public bool close;
	}
}
