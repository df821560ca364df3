// SKELETON
public class InviteResultChallengeResultEvent
{
}
