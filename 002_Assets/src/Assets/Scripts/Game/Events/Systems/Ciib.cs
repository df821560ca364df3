namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a code and a description string.
	/// </summary>
	public class Ciib : Cueb
	{
		public Cjs code;
		
		public string description;
	}
}
