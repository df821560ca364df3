/*
 * Event carrying one boolean buff flag.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class TeamBalanceStatusEvent : TUUIEvent
	{
		public bool m_HasBuff;
	}
}
