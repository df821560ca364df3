/*
 * A TUUIEvent with no fields, so its type alone is the message.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class UIAFKKickingClientToHangarEvent : TUUIEvent
	{
	}
}
