// SKELETON
public enum GameTier
{
}
