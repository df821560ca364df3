/*
 * Event carrying the current float progress value.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UpdateMiningObjectiveMessage : TUUIEvent
	{
		public float current;
	}
}
