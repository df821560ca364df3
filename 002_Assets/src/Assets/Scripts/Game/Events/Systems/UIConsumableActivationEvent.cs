/*
 * Carries a single int, the consumable slot, with no range checked here.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIConsumableActivationEvent : TUUIEvent
	{
		public int consumableSlot;
	}
}
