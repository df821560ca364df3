/*
 * Event with one accepted flag; it shares its shape with Cijb.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Ckhb : TUUIEvent
	{
		public bool accepted;
	}
}
