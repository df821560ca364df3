/*
 * Event naming the proxy GameObject that was spawned.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class UIProxySpawnedEvent : TUUIEvent
	{
		public GameObject proxyObject;
	}
}
