// SKELETON
public class MatchmakingManager
{
}
