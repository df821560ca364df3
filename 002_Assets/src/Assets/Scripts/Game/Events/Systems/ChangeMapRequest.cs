/*
 * Map-change request. GameModeName reads and writes element 0 of the one-element GameModeNames
 * array, so it needs GameModeNames to be non-empty.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class ChangeMapRequest : TUUIEvent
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
