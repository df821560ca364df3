namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Identifies a bot and a slot, without an item.
	/// </summary>
	public class UnequipPowerCoreEvent : Cueb
	{
		public int botUID;

		public int slotnum;
	}
}
