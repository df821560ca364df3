global using TUEventInviteToastPopUp = Assets.Scripts.Game.Events.Systems.Cbib;
namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Toast carrying a challenge component and invite.
	/// </summary>
	public class Cbib : Cfhb
	{
		public ClientChallengeComponent challengeComponent;

		public ChallengeInvite eventChallengeInvite;
	}
}
