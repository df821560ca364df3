global using MinimapZoomChangedEvent = Assets.Scripts.Game.Events.Systems.Ctjb;
global using UIZoomEvent = Assets.Scripts.Game.Events.Systems.Ctjb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a level value.
	/// </summary>
	public class Ctjb : Cueb
	{
		public int level;
	}
}
