/*
 * Death event naming the dealer and receiver objects and the weapon string.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Notifications
{
	public class UIOnDeathEvent : TUUIEvent
	{
		public GameObject dealer;

		public GameObject receiver;

		public string weapon;
	}
}
