namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying only a mission description id.
	/// </summary>
	public class Cygb : TUUIEvent
	{
		public TextID missionDescription;
	}
}
