/*
 * Event carrying the LogicHUDElementTrigger to add.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIHUDElementAddEvent : TUUIEvent
	{
		public LogicHUDElementTrigger hudElementTrigger;
	}
}
