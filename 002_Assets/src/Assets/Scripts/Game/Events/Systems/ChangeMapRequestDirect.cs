/*
 * Same shape as ChangeMapRequest, but a separate type. GameModeName is element 0 of GameModeNames,
 * which starts with length one.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class ChangeMapRequestDirect : TUUIEvent
	{
		public string BotBuildName;

		public bool VehicleMode;

		public bool UseMatchmaking;

		public string[] GameModeNames = new string[1];

		public string GameModeName
		{
			get
			{
				return this.GameModeNames[0];
			}
			set
			{
				this.GameModeNames[0] = value;
			}
		}
	}
}
