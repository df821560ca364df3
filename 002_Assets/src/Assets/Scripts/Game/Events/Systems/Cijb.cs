/*
 * Event carrying a single accepted flag.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Cijb : TUUIEvent
	{
		public bool accepted;
	}
}
