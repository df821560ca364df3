global using ProxyLeaveEvent = Assets.Scripts.Game.Events.Systems.Cwjb;
global using UIProxyLeaveEvent = Assets.Scripts.Game.Events.Systems.Cwjb;
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Proxy object, as a distinct dispatch type.
	/// </summary>
	public class Cwjb : TUUIEvent
	{
		public GameObject proxyObject;
	}
}
