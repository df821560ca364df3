/*
 * Carries one int, the level, to listeners of this TUUIEvent.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class MinimapZoomChangedEvent : TUUIEvent
	{
		public int level;
	}
}
