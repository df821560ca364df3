// SKELETON
public enum AssetGroups
{
}
