global using TCMDInteractStop = Assets.Scripts.Game.Events.Systems.Cbjb;
global using SummonCancelEvent = Assets.Scripts.Game.Events.Systems.Cbjb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Payload-less system event; the type alone is the signal.
	/// </summary>
	public class Cbjb : Cueb
	{
	}
}
