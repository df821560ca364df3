/*
 * Event carrying header and title TextIDs and a challenge-mode flag.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIMatchmakingSetHeaderTextEvent : TUUIEvent
	{
		public TextID headerTextID;

		public TextID titleTextID;

		public bool challengeMode;
	}
}
