/*
 * Event whose constructor takes and stores a point-of-sale name.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class MTXPointOfSaleUpdateEvent : TUUIEvent
	{
		public MTXPointOfSaleUpdateEvent(string posName)
		{
			this.posName = posName;
		}

		public string posName;
	}
}
