/*
 * Event carrying the TUUIScorebarDefenceV2HUDElement to update.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIHUDElementUpdateEvent : TUUIEvent
	{
		public TUUIScorebarDefenceV2HUDElement hudElement;
	}
}
