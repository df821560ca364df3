/*
 * Event carrying one ProxyHUDComponent reference. It has no behaviour of its own.
 */
namespace Assets.Scripts.Game.Events.HUD.NPC
{
	public class Cafb : TUUIEvent
	{
		public ProxyHUDComponent proxyHUDComponent;
	}
}
