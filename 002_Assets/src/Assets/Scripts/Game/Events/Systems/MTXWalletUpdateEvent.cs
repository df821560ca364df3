namespace Assets.Scripts.Game.Events.Systems
{
	public class MTXWalletUpdateEvent : Cueb
	{
		/// <summary>
		/// The id type is required at construction.
		/// </summary>
		public MTXWalletUpdateEvent(Crs idType)
		{
			this.idType = idType;
		}

		public Crs idType;
	}
}
