/*
 * Carries a single int, the equipment slot, with no range checked here.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIEquipmentActivationEvent : TUUIEvent
	{
		public int equipmentSlot;
	}
}
