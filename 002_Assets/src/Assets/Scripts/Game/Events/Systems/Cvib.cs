/*
 * Event carrying a HealthComponent, an icon name and an objective TextID; it has the same shape as
 * StartBossObjectiveMessage.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Cvib : TUUIEvent
	{
		public HealthComponent healthComponent;

		public string icon;

		public TextID Objective;
	}
}
