global using SocialRightCloseWindow = Assets.Scripts.Game.Events.Systems.Cphb;
global using UIMatchmakingProgressCloseEvent = Assets.Scripts.Game.Events.Systems.Cphb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying one close flag.
	/// </summary>
	public class Cphb : Cueb
	{
		public bool close;
	}
}
