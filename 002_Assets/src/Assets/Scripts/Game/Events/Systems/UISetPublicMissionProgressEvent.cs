/*
 * Carries one float, progress, with no range or clamping applied here.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UISetPublicMissionProgressEvent : TUUIEvent
	{
		public float progress;
	}
}
