/*
 * Event carrying one boolean value for the group panel.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class HideShowGroupPanelEvent : TUUIEvent
	{
		public bool value;
	}
}
