// SKELETON
public enum ScorebarPrefabType
{
}
