/*
 * Carries one KOTHCapturePointComponent reference to whoever handles this TUUIEvent.
 */
namespace Assets.Scripts.Game.Events.Objective
{
	public class UIKOTHCapturePointActiveEvent : TUUIEvent
	{
		public KOTHCapturePointComponent capturePoint;
	}
}
