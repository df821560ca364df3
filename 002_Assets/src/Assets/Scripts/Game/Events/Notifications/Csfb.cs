global using UIAwardBannerEvent = Assets.Scripts.Game.Events.Notifications.Csfb;
global using ChampAwardEventArg = Assets.Scripts.Game.Events.Notifications.Csfb;
namespace Assets.Scripts.Game.Events.Notifications
{
	/// <summary>
	/// Notification with main text, an icon, a duration and a streak count string.
	/// </summary>
	public class Csfb : Cueb
	{
		public string mainText;

		public string iconName;

		public float duration;

		public string streakNum;
	}
}
