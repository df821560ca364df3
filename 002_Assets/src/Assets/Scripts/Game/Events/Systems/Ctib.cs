/*
 * Event carrying one integer kill count.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Ctib : TUUIEvent
	{
		public int killCount;
	}
}
