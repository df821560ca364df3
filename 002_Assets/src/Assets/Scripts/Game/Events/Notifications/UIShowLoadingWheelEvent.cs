/*
 * Loading-wheel event; the constructor sets both the visibility flag and the percentage from its
 * arguments.
 */
using Assets.Scripts.Game.Events.HUD.NPC;

namespace Assets.Scripts.Game.Events.Notifications
{
	public class UIShowLoadingWheelEvent : TUUIEvent
	{
		public UIShowLoadingWheelEvent(bool isShowing, int percentage)
		{
			this.isShowing = isShowing;
			this.percentage = percentage;
		}

		public bool isShowing = true;

		public int percentage;
	}
}
