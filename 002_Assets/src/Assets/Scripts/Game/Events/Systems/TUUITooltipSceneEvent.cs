/*
 * Tooltip event with a name (empty by default), a scene ID, x and y offsets, a PopupStyle,
 * data-store strings, the initiator object, a show flag and a keep-initiator flag.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class TUUITooltipSceneEvent : TUUIEvent
	{
		public string name = string.Empty;

		public int tooltipSceneID;

		public int m_xOffset;

		public int m_yOffset;

		public PopupStyle type;

		public string[] dataStoreStrings;

		public GameObject initiator;

		public bool show;

		public bool keepCurrentInitiator;
	}
}
