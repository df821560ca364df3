namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying one time value.
	/// </summary>
	public class Cwgb : TUUIEvent
	{
		public float time;
	}
}
