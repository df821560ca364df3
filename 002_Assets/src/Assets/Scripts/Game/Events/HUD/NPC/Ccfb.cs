/*
 * Event with the same single LocatorHUDComponent field as Cbfb. Listeners tell the two apart by
 * type alone.
 */
namespace Assets.Scripts.Game.Events.HUD.NPC
{
	public class Ccfb : TUUIEvent
	{
		public LocatorHUDComponent locatorHUDComponent;
	}
}
