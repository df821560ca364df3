/*
 * Event carrying mode, map and icon strings, a GameModeTier, and a flag for showing only the own
 * faction's progress.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class UIMatchmakingSetGameMapModeEvent : TUUIEvent
	{
		public string mode;

		public string map;

		public string icon;

		public GameModeTier tier;

		public bool onlyShowOwnFactionProgress;
	}
}
