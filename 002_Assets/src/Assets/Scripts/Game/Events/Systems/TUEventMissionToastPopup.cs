/*
 * Toast with an icon index, a title, a player index, and name, score, time and faction arrays.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class TUEventMissionToastPopup : TUEventToastPopUp
	{
		public int iconIdx;

		public string title;

		public int playerIdx;

		public string[] names;

		public string[] scores;

		public string[] times;

		public Faction[] factions;
	}
}
