/*
 * Event carrying one integer refund amount.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class AcknowledgeRefundEvent : TUUIEvent
	{
		public int RefundAmount;
	}
}
