/*
 * Request event naming a bot UID, an item UID and a count.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UseItemEvent : TUUIEvent
	{
		public int botUID;

		public int itemUID;

		public int count;
	}
}
