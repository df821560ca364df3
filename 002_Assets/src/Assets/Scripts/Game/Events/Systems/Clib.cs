global using StartMiningObjectiveMessage = Assets.Scripts.Game.Events.Systems.Clib;
global using ScorebarEnergonToggleEvent = Assets.Scripts.Game.Events.Systems.Clib;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Objective tracking with a target value, an icon and text.
	/// </summary>
	public class Clib : Cueb
	{
		public int trackingObjective;

		public float target;

		public string icon;

		public TextID Objective;
	}
}
