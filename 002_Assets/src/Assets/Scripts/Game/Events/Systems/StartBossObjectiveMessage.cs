/*
 * Event carrying a HealthComponent, an icon name and an objective TextID.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class StartBossObjectiveMessage : TUUIEvent
	{
		public HealthComponent healthComponent;

		public string icon;

		public TextID Objective;
	}
}
