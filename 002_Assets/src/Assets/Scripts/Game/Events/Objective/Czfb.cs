global using GameAlertKOTHLocationActive = Assets.Scripts.Game.Events.Objective.Czfb;
global using UIKOTHCapturePointActiveEvent = Assets.Scripts.Game.Events.Objective.Czfb;
namespace Assets.Scripts.Game.Events.Objective
{
	/// <summary>
	/// Objective event referencing a capture point component.
	/// </summary>
	public class Czfb : TUUIEvent
	{
		public KOTHCapturePointComponent capturePoint;
	}
}
