/*
 * Event carrying the UID of the bot to respawn.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class RespawnNowEvent : TUUIEvent
	{
		public int botUID;
	}
}
