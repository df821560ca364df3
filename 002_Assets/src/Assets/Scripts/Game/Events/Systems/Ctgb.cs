global using GameAlertSetVisibility = Assets.Scripts.Game.Events.Systems.Ctgb;
global using UIPublicMissionActiveEvent = Assets.Scripts.Game.Events.Systems.Ctgb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Active flag, as a distinct dispatch type.
	/// </summary>
	public class Ctgb : Cueb
	{
		public bool active;
	}
}
