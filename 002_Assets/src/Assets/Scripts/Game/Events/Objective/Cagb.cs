global using GameAlertClearSpecificWaypoint = Assets.Scripts.Game.Events.Objective.Cagb;
global using UIKOTHCapturePointInactiveEvent = Assets.Scripts.Game.Events.Objective.Cagb;
namespace Assets.Scripts.Game.Events.Objective
{
	/// <summary>
	/// Objective event referencing a capture point, as a distinct type.
	/// </summary>
	public class Cagb : Cueb
	{
		public KOTHCapturePointComponent capturePoint;
	}
}
