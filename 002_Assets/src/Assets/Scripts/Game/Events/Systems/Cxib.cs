/*
 * Event carrying one integer trackingObjective value.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Cxib : TUUIEvent
	{
		public int trackingObjective;
	}
}
