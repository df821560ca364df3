/*
 * Event pairing a ProxyHUDComponent with the GameObject that owns it.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.HUD.NPC
{
	public class ProxyHUDInitialisedEvent : TUUIEvent
	{
		public ProxyHUDComponent proxyHUDComponent;

		public GameObject ownerObject;
	}
}
