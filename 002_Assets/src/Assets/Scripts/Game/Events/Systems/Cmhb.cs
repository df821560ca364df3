namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Player name, as a distinct dispatch type.
	/// </summary>
	public class Cmhb : Cueb
	{
		public string playerName;
	}
}
