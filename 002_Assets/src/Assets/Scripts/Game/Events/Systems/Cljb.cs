global using EquipmentActivateEvent = Assets.Scripts.Game.Events.Systems.Cljb;
global using UIEquipmentActivationEvent = Assets.Scripts.Game.Events.Systems.Cljb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying an equipment slot.
	/// </summary>
	public class Cljb : Cueb
	{
		public int equipmentSlot;
	}
}
