/*
 * Event carrying the UID of a single tint item.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class GiveFreeTintItemEvent : TUUIEvent
	{
		public int itemUID;
	}
}
