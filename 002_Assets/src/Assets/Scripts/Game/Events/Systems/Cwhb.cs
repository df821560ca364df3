global using ToastPopUpMatchmakingData = Assets.Scripts.Game.Events.Systems.Cwhb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Toast carrying a new value and a matchmaking component.
	/// </summary>
	public class Cwhb : TUEventToastPopUp
	{
		public string newValue;

		public Cfb matchmakingComponent;
	}
}
