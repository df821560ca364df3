namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// showTooltip defaults to true and showPrompt to false.
	/// </summary>
	public class UIRefreshPlayerCombatPanelEvent : Cueb
	{
		public bool showPrompt;

		public bool showTooltip = true;
	}
}
