global using GameAlertPublicMissionProgress = Assets.Scripts.Game.Events.Systems.Cvgb;
global using UISetPublicMissionProgressEvent = Assets.Scripts.Game.Events.Systems.Cvgb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a progress value.
	/// </summary>
	public class Cvgb : TUUIEvent
	{
		public float progress;
	}
}
