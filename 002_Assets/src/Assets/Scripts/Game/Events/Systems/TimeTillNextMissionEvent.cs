/*
 * Event carrying one float time value.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class TimeTillNextMissionEvent : TUUIEvent
	{
		public float time;
	}
}
