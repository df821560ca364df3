/*
 * Event carrying two nullable colours; null means that colour was not given.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class TUUISkinSelectedEvent : TUUIEvent
	{
		public Color? colorA;

		public Color? colorB;
	}
}
