/*
 * Event pairing a uLink NetworkViewID with an integer score amount.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class PublicMissionScoreMessage : TUUIEvent
	{
		public uLink.NetworkViewID viewID;

		public int amount;
	}
}
