/*
 * Event carrying progress texts, map and mode names, a GameModeTier, and wait times as text and as
 * a float. It also carries a game-mode text ID and the MatchmakingPanel; unlike the open event, it
 * has no title or challenge flag.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIMatchmakingProgressEvent : TUUIEvent
	{
		public string progressa;

		public string progressd;

		public string buttonLabelProgress;

		public string gameMap;

		public string gameMode;

		public GameModeTier gameTier;

		public string avgWaitTime;

		public string currentWaitTime;

		public float fCurrnetWaitTime;

		public string gameModeTextID;

		public MatchmakingPanel matchmakingPanel;
	}
}
