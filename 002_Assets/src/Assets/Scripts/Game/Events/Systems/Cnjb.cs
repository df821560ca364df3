global using WeaponActivateEvent = Assets.Scripts.Game.Events.Systems.Cnjb;
global using UIWeaponActivationEvent = Assets.Scripts.Game.Events.Systems.Cnjb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Payload-less system event; the type alone is the signal.
	/// </summary>
	public class Cnjb : Cueb
	{
	}
}
