/*
 * Event carrying three durations: fade-in, fade-out and hold at black.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIFadeInOutEvent : TUUIEvent
	{
		public float fadeToBlackInDuration;

		public float fadeToBlackOutDuration;

		public float holdAtBlackDuration;
	}
}
