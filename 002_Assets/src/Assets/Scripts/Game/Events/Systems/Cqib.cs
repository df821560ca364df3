global using StartBossObjectiveMessage = Assets.Scripts.Game.Events.Systems.Cqib;
global using GameAlertStartBossObjective_TAS = Assets.Scripts.Game.Events.Systems.Cqib;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Objective covering a single health component.
	/// </summary>
	public class Cqib : Cueb
	{
		public HealthComponent healthComponent;

		public string icon;

		public TextID Objective;
	}
}
