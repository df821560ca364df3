/*
 * Holds three ints: a bot UID, an item UID and a slot number.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class EquipPowerCoreEvent : TUUIEvent
	{
		public int botUID;

		public int itemUID;

		public int slotnum;
	}
}
