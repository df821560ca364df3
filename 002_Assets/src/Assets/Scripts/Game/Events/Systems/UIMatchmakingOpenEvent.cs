/*
 * Event carrying the matchmaking panel's opening state: a challenge flag, progress texts, a button
 * label, and wait times both as text and as a float. It also carries a game-mode text ID, the
 * MatchmakingPanel and a title TextID.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIMatchmakingOpenEvent : TUUIEvent
	{
		public bool challengeMode;

		public string progressa;

		public string progressd;

		public string buttonLabelProgress;

		public string avgWaitTime;

		public string currentWaitTime;

		public float fCurrnetWaitTime;

		public string gameModeTextID;

		public MatchmakingPanel matchmakingPanel;

		public TextID titleTextID;
	}
}
