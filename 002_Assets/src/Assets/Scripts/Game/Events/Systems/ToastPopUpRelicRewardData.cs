/*
 * Toast carrying a heading TextID and an integer relic reward.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class ToastPopUpRelicRewardData : TUEventToastPopUp
	{
		public TextID heading;

		public int relicReward;
	}
}
