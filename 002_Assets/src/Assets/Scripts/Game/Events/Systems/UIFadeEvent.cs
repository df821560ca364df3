/*
 * Fade event with a direction flag, a deploying-wheel flag and a duration.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIFadeEvent : TUUIEvent
	{
		public bool toBlack;

		public bool showDeployingWheel;

		public float duration;
	}
}
