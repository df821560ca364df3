/*
 * Event carrying one LocatorHUDComponent reference. It has no behaviour of its own.
 */
namespace Assets.Scripts.Game.Events.HUD.NPC
{
	public class Cbfb : TUUIEvent
	{
		public LocatorHUDComponent locatorHUDComponent;
	}
}
