/*
 * Event carrying a single float health value.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class TUEventHealthFX : TUUIEvent
	{
		public float health;
	}
}
