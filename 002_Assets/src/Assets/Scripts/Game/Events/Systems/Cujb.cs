global using ProxyAddedEvent = Assets.Scripts.Game.Events.Systems.Cujb;
global using ProxyAdded = Assets.Scripts.Game.Events.Systems.Cujb;
global using UIProxyInstantiatedEvent = Assets.Scripts.Game.Events.Systems.Cujb;
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event referencing a proxy object.
	/// </summary>
	public class Cujb : TUUIEvent
	{
		public GameObject proxyObject;
	}
}
