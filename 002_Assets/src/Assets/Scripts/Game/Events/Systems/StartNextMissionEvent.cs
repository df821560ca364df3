/*
 * Event carrying the time until the mission ends, a total score and a description TextID.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class StartNextMissionEvent : TUUIEvent
	{
		public float timeTillEndMission;

		public int totalScore;

		public TextID missionDescription;
	}
}
