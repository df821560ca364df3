namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying one close flag.
	/// </summary>
	public class UIMatchmakingProgressCloseEvent : Cueb
	{
		public bool close;
	}
}
