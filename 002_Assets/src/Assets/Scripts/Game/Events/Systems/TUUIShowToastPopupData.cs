/*
 * Concrete toast event with no fields of its own, so that the base options alone can be
 * dispatched.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class TUUIShowToastPopupData : TUEventToastPopUp
	{
	}
}
