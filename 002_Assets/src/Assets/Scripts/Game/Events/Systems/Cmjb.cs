global using ConsumableActivateEvent = Assets.Scripts.Game.Events.Systems.Cmjb;
global using UIConsumableActivationEvent = Assets.Scripts.Game.Events.Systems.Cmjb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying a consumable slot.
	/// </summary>
	public class Cmjb : Cueb
	{
		public int consumableSlot;
	}
}
