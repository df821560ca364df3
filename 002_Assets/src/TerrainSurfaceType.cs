// SKELETON
public enum TerrainSurfaceType
{
}
