/*
 * Toast event that adds a TextID and an int seconds value to the shared toast options.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Ceib : TUEventToastPopUp
	{
		public TextID textID;

		public int seconds;
	}
}
