namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a code and a description string.
	/// </summary>
	public class AppErrorEvent : Cueb
	{
		public Cjs code;
		
		public string description;
	}
}
