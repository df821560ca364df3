/*
 * Event with one player name string; it shares its shape with Cihb.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class Cjhb : TUUIEvent
	{
		public string playerName;
	}
}
