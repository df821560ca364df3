/*
 * Toast event adding a ClientChallengeComponent and a ChallengeInvite to the shared toast options.
 */
namespace Assets.Scripts.Game.Events.Systems
{
	public class TUEventChallengeInviteToastPopUp : TUEventToastPopUp
	{
		public ClientChallengeComponent challengeComponent;

		public ChallengeInvite eventChallengeInvite;
	}
}
