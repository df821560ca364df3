global using UIAFKReturnToKeyboardEvent = Assets.Scripts.Game.Events.Notifications.Cufb;
global using ReturnNotification = Assets.Scripts.Game.Events.Notifications.Cufb;
namespace Assets.Scripts.Game.Events.Notifications
{
	/// <summary>
	/// Payload-less notification event; the type alone is the signal.
	/// </summary>
	public class Cufb : TUUIEvent
	{
	}
}
