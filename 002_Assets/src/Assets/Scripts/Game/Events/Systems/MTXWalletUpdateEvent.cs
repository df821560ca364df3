/*
 * Event whose constructor takes and stores the MTXWalletIDType concerned.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class MTXWalletUpdateEvent : TUUIEvent
	{
		public MTXWalletUpdateEvent(MTXWalletIDType idType)
		{
			this.idType = idType;
		}

		public MTXWalletIDType idType;
	}
}
