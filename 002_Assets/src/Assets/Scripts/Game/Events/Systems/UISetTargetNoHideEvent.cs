/*
 * Event carrying one boolean that toggles the no-hide behaviour.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UISetTargetNoHideEvent : TUUIEvent
	{
		public bool noHideEnabled;
	}
}
