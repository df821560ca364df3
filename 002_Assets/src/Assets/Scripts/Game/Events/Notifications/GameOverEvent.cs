/*
 * Game-over event whose only constructor requires one of three winner values. The message and
 * delay fields stay at their defaults unless they are set afterwards.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class GameOverEvent : TUUIEvent
	{
		public GameOverEvent(GameOverEvent.GameWinner winner)
		{
			this.winner = winner;
		}

		public GameOverEvent.GameWinner winner;

		public TextID message;

		public int delay;

		public enum GameWinner
		{
			AUTOBOT,
			DECEPTICON,
			DRAW
		}
	}
}
