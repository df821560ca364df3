global using UIOnDeathEvent = Assets.Scripts.Game.Events.Notifications.Cpfb;
global using KillReceivedEvent = Assets.Scripts.Game.Events.Notifications.Cpfb;
using UnityEngine;

namespace Assets.Scripts.Game.Events.Notifications
{
	/// <summary>
	/// Notification naming a damage dealer, the receiver and the weapon.
	/// </summary>
	public class Cpfb : Cueb
	{
		public GameObject dealer;

		public GameObject receiver;

		public string weapon;
	}
}
