/*
 * Toast carrying a string value and a MatchmakingPanel reference.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class ToastPopUpMatchmakingData : TUEventToastPopUp
	{
		public string newValue;

		public MatchmakingPanel matchmakingComponent;
	}
}
