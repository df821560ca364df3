/*
 * Matchmaking request carrying ruleset IDs, a selection set, a bot build name, and vehicle and
 * matchmaking flags.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class QuickMatchData : TUUIEvent
	{
		public WelreLia.GameModeRulesetId[] GameModeRulesets;

		public MatchmakingSettings.GameModeSelectionSets selectionSet;

		public string BotBuildName;

		public bool VehicleMode;

		public bool UseMatchmaking;
	}
}
