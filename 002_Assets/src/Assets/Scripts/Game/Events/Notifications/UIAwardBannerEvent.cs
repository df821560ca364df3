/*
 * Banner event with main text, an icon name, a display duration and a streak number stored as
 * text.
 */
namespace Assets.Scripts.Game.Events.Notifications
{
	public class UIAwardBannerEvent : TUUIEvent
	{
		public string mainText;

		public string iconName;

		public float duration;

		public string streakNum;
	}
}
