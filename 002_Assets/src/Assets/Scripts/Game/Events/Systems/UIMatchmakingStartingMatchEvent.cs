/*
 * Match-start event with header and title TextIDs, the time until start, a challenge flag and a
 * game-mode text ID. The abort button is shown by default, and the map and mode strings start
 * empty.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIMatchmakingStartingMatchEvent : TUUIEvent
	{
		public TextID headerTextID;

		public TextID titleTextID;

		public float timeUntilMatchStart;

		public bool challengeMode;

		public string gameModeTextID;

		public bool showAbortButton = true;

		public string gameMap = string.Empty;

		public string gameMode = string.Empty;
	}
}
