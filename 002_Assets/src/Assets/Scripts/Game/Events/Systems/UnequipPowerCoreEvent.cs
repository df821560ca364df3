/*
 * Request event naming a bot UID and a power-core slot number.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UnequipPowerCoreEvent : TUUIEvent
	{
		public int botUID;

		public int slotnum;
	}
}
