/*
 * Kill-log entry naming the killer and receiver objects and an icon string.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class KillLogEntryEvent : TUUIEvent
	{
		public GameObject killer;

		public GameObject receiver;

		public string killLogIcon;
	}
}
