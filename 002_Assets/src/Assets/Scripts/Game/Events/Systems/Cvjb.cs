global using ProxySpawnedEvent = Assets.Scripts.Game.Events.Systems.Cvjb;
global using UIProxySpawnedEvent = Assets.Scripts.Game.Events.Systems.Cvjb;
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Proxy object, as a distinct dispatch type.
	/// </summary>
	public class Cvjb : TUUIEvent
	{
		public GameObject proxyObject;
	}
}
