global using UIGenericKillLogEvent = Assets.Scripts.Game.Events.Notifications.Cqfb;
global using GenericLogReceivedEvent = Assets.Scripts.Game.Events.Notifications.Cqfb;
using UnityEngine;

namespace Assets.Scripts.Game.Events.Notifications
{
	/// <summary>
	/// Notification tying a player object to an action string and an icon.
	/// </summary>
	public class Cqfb : Cueb
	{
		public GameObject player;

		public string action;

		public string icon;
	}
}
