global using TUUIRepairJobEvent = Assets.Scripts.Game.Events.Systems.Ckgb;
global using ApplyConsumable_EventData = Assets.Scripts.Game.Events.Systems.Ckgb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Bot and item pair with a count.
	/// </summary>
	public class Ckgb : Cueb
	{
		public int botUID;

		public int itemUID;

		public int count;
	}
}
