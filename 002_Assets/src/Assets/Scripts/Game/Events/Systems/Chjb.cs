/*
 * Event carrying a single int slot value and nothing else.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Chjb : TUUIEvent
	{
		public int slot;
	}
}
