/*
 * Request event naming a bot UID and an item UID to equip.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class EquipItemEvent : TUUIEvent
	{
		public int botUID;

		public int itemUID;
	}
}
