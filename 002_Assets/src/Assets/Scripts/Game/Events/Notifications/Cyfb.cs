global using GameOverEvent = Assets.Scripts.Game.Events.Notifications.Cyfb;
global using UIVictoryEvent = Assets.Scripts.Game.Events.Notifications.Cyfb;
namespace Assets.Scripts.Game.Events.Notifications
{
	public class Cyfb : TUUIEvent
	{
		/// <summary>
		/// The winner is required at construction; message and delay keep their defaults unless
		/// set.
		/// </summary>
		public Cyfb(Cyfb.GameWinner winner)
		{
			this.winner = winner;
		}

		public Cyfb.GameWinner winner;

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
