/*
 * Notification event with text, faction, duration, priority and a state flag. It also carries
 * killer and target objects, which the secondary and tertiary forms lack.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Notifications
{
	public class UIPrimaryNotificationEvent : TUUIEvent
	{
		public string text;

		public bool state;

		public int duration;

		public Faction faction;

		public GameObject killer;

		public GameObject target;

		public TUUINotification.PriorityLevel priority;
	}
}
