global using HeadquartersResultEvent = Assets.Scripts.Game.Events.Systems.Csgb;
global using UISetTimerActiveEvent = Assets.Scripts.Game.Events.Systems.Csgb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying one active flag.
	/// </summary>
	public class Csgb : Cueb
	{
		public bool active;
	}
}
