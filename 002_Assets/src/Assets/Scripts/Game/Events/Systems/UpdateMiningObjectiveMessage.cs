namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a current value.
	/// </summary>
	public class UpdateMiningObjectiveMessage : Cueb
	{
		public float current;
	}
}
