global using ToastPopUpRelicRewardData = Assets.Scripts.Game.Events.Systems.Cxhb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Toast with a heading and a relic reward.
	/// </summary>
	public class Cxhb : TUEventToastPopUp
	{
		public TextID heading;

		public int relicReward;
	}
}
