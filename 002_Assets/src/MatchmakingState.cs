// SKELETON
public enum MatchmakingState
{
}
