/*
 * Event carrying a HUD TextID, a bar colour and an icon index.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class UISetPublicMissionDataEvent : TUUIEvent
	{
		public TextID textHUDId;

		public Color barColour;

		public int iconIdx;
	}
}
