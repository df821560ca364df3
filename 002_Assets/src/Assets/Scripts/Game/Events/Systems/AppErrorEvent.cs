namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a code and a description string.
	/// </summary>
	public class AppErrorEvent : Cueb
	{
		public AppErrorCode code;
		
		public string description;
	}
}
