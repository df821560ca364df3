global using UIFadeEvent = Assets.Scripts.Game.Events.Systems.Crjb;
global using TUUIEvent_Fade = Assets.Scripts.Game.Events.Systems.Crjb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Fade request with a direction, a deploying wheel flag and a duration.
	/// </summary>
	public class Crjb : Cueb
	{
		public bool toBlack;

		public bool showDeployingWheel;

		public float duration;
	}
}
