// SKELETON
public enum UserMatchmakingTier
{
}
