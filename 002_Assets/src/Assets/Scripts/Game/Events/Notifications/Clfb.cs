global using UIShowLoadingWheelEvent = Assets.Scripts.Game.Events.Notifications.Clfb;
global using TUUIEvent_LoadingWheel = Assets.Scripts.Game.Events.Notifications.Clfb;
global using LoadingSceneStateEvent = Assets.Scripts.Game.Events.Notifications.Clfb;
using Assets.Scripts.Game.Events.HUD.NPC;

namespace Assets.Scripts.Game.Events.Notifications
{
	public class Clfb : Cueb
	{
		/// <summary>
		/// The constructor overwrites the field's default of true, so isShowing is whatever the
		/// caller passes.
		/// </summary>
		public Clfb(bool isShowing, int percentage)
		{
			this.isShowing = isShowing;
			this.percentage = percentage;
		}

		public bool isShowing = true;

		public int percentage;
	}
}
