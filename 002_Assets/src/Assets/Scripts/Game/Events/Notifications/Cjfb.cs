/*
 * Empty event type with no fields; receiving it is the whole message.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class Cjfb : TUUIEvent
	{
	}
}
