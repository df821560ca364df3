global using TUUIEvent_DeployBot = Assets.Scripts.Game.Events.Systems.Cqgb;
global using UILocalUserBotDeployMessage = Assets.Scripts.Game.Events.Systems.Cqgb;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Spawn request with a bot build, a vehicle mode flag and an immediate respawn flag.
	/// </summary>
	public class Cqgb : Cueb
	{
		public string BotBuildName;

		public bool VehicleMode;

		public bool RespawnNow;
	}
}
