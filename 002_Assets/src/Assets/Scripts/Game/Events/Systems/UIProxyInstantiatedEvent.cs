/*
 * Carries a reference to one Unity GameObject, proxyObject, which may be null.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class UIProxyInstantiatedEvent : TUUIEvent
	{
		public GameObject proxyObject;
	}
}
