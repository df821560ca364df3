namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Objective covering a single health component.
	/// </summary>
	public class StartBossObjectiveMessage : Cueb
	{
		public HealthComponent healthComponent;

		public string icon;

		public TextID Objective;
	}
}
