/*
 * Event naming the proxy GameObject that left.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class UIProxyLeaveEvent : TUUIEvent
	{
		public GameObject proxyObject;
	}
}
