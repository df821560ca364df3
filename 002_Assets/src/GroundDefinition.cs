global using TerrainType = GroundDefinition.TerrainType;
global using TerrainSurfaceType = GroundDefinition.TerrainType;
global using SurfaceType = GroundDefinition.TerrainType;
/// <summary>The kind of surface under a vehicle or impact, for its sounds, friction and decals.</summary>
public static class GroundDefinition
{
    public enum TerrainType
    {
        NoSurface,
        Dirt,
        Grass,
        Metal,
        Concrete,
        Water,
    }
}
