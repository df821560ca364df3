/*
 * Error event pairing an AppErrorCode with a description string.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class AppErrorEvent : TUUIEvent
	{
		public AppErrorCode code;
		
		public string description;
	}
}
