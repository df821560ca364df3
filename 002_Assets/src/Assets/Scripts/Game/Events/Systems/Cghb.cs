global using TUEventToastAchievement = Assets.Scripts.Game.Events.Systems.Cghb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Toast for an achievement id and tier.
	/// </summary>
	public class Cghb : Cfhb
	{
		public int achievementID;

		public int tier;
	}
}
