/*
 * Request event naming a bot UID and an item UID to unequip.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UnequipItemEvent : TUUIEvent
	{
		public int botUID;

		public int itemUID;
	}
}
