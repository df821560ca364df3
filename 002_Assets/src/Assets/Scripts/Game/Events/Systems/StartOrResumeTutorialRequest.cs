/*
 * Request event carrying only a bot build name.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class StartOrResumeTutorialRequest : TUUIEvent
	{
		public string BotBuildName;
	}
}
