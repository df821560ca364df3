/*
 * Kill-log event carrying a player object together with action and icon strings.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Notifications
{
	public class UIGenericKillLogEvent : TUUIEvent
	{
		public GameObject player;

		public string action;

		public string icon;
	}
}
