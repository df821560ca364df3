/*
 * Toast carrying an achievement ID and a tier.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class TUEventToastAchievement : TUEventToastPopUp
	{
		public int achievementID;

		public int tier;
	}
}
