/*
 * Two flags: showPrompt starts false, while showTooltip starts true unless changed.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIRefreshPlayerCombatPanelEvent : TUUIEvent
	{
		public bool showPrompt;

		public bool showTooltip = true;
	}
}
