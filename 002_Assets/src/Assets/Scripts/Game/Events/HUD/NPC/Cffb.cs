/*
 * Event carrying one InGameMapIconComponent reference. It has no behaviour of its own.
 */
namespace Assets.Scripts.Game.Events.HUD.NPC
{
	public class Cffb : TUUIEvent
	{
		public InGameMapIconComponent inGameMapIconComponent;
	}
}
