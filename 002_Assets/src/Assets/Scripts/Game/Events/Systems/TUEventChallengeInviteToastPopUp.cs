namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Toast carrying a challenge component and invite.
	/// </summary>
	public class TUEventChallengeInviteToastPopUp : Cfhb
	{
		public ClientChallengeComponent challengeComponent;

		public ChallengeInvite eventChallengeInvite;
	}
}
