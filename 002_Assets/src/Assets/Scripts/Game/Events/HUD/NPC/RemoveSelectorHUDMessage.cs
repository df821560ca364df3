/*
 * Event naming the owning GameObject whose selector should be removed.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.HUD.NPC
{
	public class RemoveSelectorHUDMessage : TUUIEvent
	{
		public GameObject owningObject;
	}
}
