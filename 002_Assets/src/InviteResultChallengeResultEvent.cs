/// <summary>The answer to a challenge invitation arrived.</summary>
public class InviteResultChallengeResultEvent : TUUIEvent
{
}
