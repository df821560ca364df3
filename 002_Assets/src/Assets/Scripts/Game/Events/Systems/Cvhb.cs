global using UIMatchmakingSetHeaderTextEvent = Assets.Scripts.Game.Events.Systems.Cvhb;
global using InitHeaderText = Assets.Scripts.Game.Events.Systems.Cvhb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Header and title ids with a challenge flag.
	/// </summary>
	public class Cvhb : TUUIEvent
	{
		public TextID headerTextID;

		public TextID titleTextID;

		public bool challengeMode;
	}
}
