/*
 * Event carrying a float total score, player name and score arrays, and a mission-complete flag.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIRewardCompleteScreenShowEvent : TUUIEvent
	{
		public float totalScore;

		public string[] playernames;

		public string[] playerScore;

		public bool missionComplete;
	}
}
