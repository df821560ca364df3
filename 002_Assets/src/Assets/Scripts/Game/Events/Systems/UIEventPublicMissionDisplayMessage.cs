/*
 * Event carrying one mission description TextID.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIEventPublicMissionDisplayMessage : TUUIEvent
	{
		public TextID missionDescription;
	}
}
