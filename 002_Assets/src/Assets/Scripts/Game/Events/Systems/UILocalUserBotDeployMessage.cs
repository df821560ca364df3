/*
 * Deploy event with a bot build name and vehicle and respawn-now flags.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UILocalUserBotDeployMessage : TUUIEvent
	{
		public string BotBuildName;

		public bool VehicleMode;

		public bool RespawnNow;
	}
}
