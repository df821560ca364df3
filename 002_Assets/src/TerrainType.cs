// SKELETON
public enum TerrainType
{
}
