global using UIRefreshPlayerCombatPanelEvent = Assets.Scripts.Game.Events.Systems.Crgb;
global using NetworkUserClientStateRespawnComplete = Assets.Scripts.Game.Events.Systems.Crgb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// showTooltip defaults to true and showPrompt to false.
	/// </summary>
	public class Crgb : Cueb
	{
		public bool showPrompt;

		public bool showTooltip = true;
	}
}
