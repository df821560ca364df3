global using UISetTargetNoHideEvent = Assets.Scripts.Game.Events.Systems.Cbkb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a no-hide flag.
	/// </summary>
	public class Cbkb : Cueb
	{
		public bool noHideEnabled;
	}
}
