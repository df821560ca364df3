/*
 * Event with the same single InGameMapIconComponent field as Cffb. Listeners tell the two apart by
 * type alone.
 */
namespace Assets.Scripts.Game.Events.HUD.NPC
{
	public class Cgfb : TUUIEvent
	{
		public InGameMapIconComponent inGameMapIconComponent;
	}
}
