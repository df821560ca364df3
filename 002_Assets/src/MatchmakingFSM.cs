// SKELETON
public class MatchmakingFSM
{
}
