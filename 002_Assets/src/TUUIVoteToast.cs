// SKELETON
public class TUUIVoteToast
{
}
