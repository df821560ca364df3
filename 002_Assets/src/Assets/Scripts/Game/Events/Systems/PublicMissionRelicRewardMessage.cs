/*
 * Event carrying an integer relic reward, a heading TextID and a display duration.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class PublicMissionRelicRewardMessage : TUUIEvent
	{
		public int relicReward;

		public TextID heading;

		public float duration;
	}
}
