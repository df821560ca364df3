/*
 * Another single-field event that carries a player name.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Cmhb : TUUIEvent
	{
		public string playerName;
	}
}
