// SKELETON
public enum TierIndex
{
}
