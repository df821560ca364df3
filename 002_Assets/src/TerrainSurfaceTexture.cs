// SKELETON
public class TerrainSurfaceTexture
{
}
