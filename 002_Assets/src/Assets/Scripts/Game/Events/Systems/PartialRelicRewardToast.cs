/*
 * Event carrying a toast heading, float partial-relic and reward amounts, and a flag for the
 * public-mission source.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class PartialRelicRewardToast : TUUIEvent
	{
		public TextID toastHeading;

		public float endPartialRelics;

		public float relicReward;

		public bool fromPublicMission;
	}
}
