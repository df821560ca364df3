namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a health value.
	/// </summary>
	public class TUEventHealthFX : Cueb
	{
		public float health;
	}
}
