/*
 * Empty event; listeners react to its type only.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class PlayerTimersChangedEvent : TUUIEvent
	{
	}
}
