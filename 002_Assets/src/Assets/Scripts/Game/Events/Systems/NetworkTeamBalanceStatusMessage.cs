/*
 * Event pairing a proxy GameObject with a boolean buff flag.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class NetworkTeamBalanceStatusMessage : TUUIEvent
	{
		public GameObject m_ProxyObject;

		public bool m_HasBuff;
	}
}
