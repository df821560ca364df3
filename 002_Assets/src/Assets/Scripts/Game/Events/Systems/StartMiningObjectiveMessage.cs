/*
 * Objective event with an int tracking objective, a float target, an icon name and an objective
 * TextID.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class StartMiningObjectiveMessage : TUUIEvent
	{
		public int trackingObjective;

		public float target;

		public string icon;

		public TextID Objective;
	}
}
