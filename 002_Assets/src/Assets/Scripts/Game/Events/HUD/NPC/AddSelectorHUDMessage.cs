/*
 * Event payload for a selector shown above an object: a title, the owning GameObject, a list of
 * DefenceSelection entries, and a position and scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.Events.HUD.NPC
{
	public class AddSelectorHUDMessage : TUUIEvent
	{
		public string titleText;

		public GameObject owningObject;

		public List<DefenceSelection> selections;

		public Vector3 position;

		public Vector3 scale;
	}
}
