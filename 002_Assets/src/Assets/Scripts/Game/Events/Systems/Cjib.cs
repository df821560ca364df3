global using MTXWalletUpdateEvent = Assets.Scripts.Game.Events.Systems.Cjib;
namespace Assets.Scripts.Game.Events.Systems
{
	public class Cjib : Cueb
	{
		/// <summary>
		/// The id type is required at construction.
		/// </summary>
		public Cjib(Crs idType)
		{
			this.idType = idType;
		}

		public Crs idType;
	}
}
