/*
 * Event carrying only a player name string.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Cihb : TUUIEvent
	{
		public string playerName;
	}
}
