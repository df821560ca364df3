global using UpdateMiningObjectiveMessage = Assets.Scripts.Game.Events.Systems.Cmib;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a current value.
	/// </summary>
	public class Cmib : Cueb
	{
		public float current;
	}
}
