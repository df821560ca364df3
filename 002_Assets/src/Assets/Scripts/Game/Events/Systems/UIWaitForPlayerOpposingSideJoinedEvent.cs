/*
 * Event carrying the uLink NetworkViewID it refers to.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIWaitForPlayerOpposingSideJoinedEvent : TUUIEvent
	{
		public uLink.NetworkViewID viewID;
	}
}
