global using UIAFKKickingClientToHangarEvent = Assets.Scripts.Game.Events.Notifications.Cxfb;
global using KickingClient = Assets.Scripts.Game.Events.Notifications.Cxfb;
namespace Assets.Scripts.Game.Events.Notifications
{
	/// <summary>
	/// Payload-less notification event; the type alone is the signal.
	/// </summary>
	public class Cxfb : TUUIEvent
	{
	}
}
