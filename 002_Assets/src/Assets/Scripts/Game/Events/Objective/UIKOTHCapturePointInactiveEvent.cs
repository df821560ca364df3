/*
 * Event carrying the KOTHCapturePointComponent it concerns.
 */
namespace Assets.Scripts.Game.Events.Objective
{
	public class UIKOTHCapturePointInactiveEvent : TUUIEvent
	{
		public KOTHCapturePointComponent capturePoint;
	}
}
