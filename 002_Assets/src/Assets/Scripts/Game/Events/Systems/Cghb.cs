global using TUEventToastAchievement = Assets.Scripts.Game.Events.Systems.Cghb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Toast for an achievement id and tier.
	/// </summary>
	public class Cghb : TUEventToastPopUp
	{
		public int achievementID;

		public int tier;
	}
}
