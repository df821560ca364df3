global using TerrainSurfaceType = Type_SoundInfo;
global using SurfaceType = Type_SoundInfo;
/// <summary>The kind of surface under a vehicle or impact, for its sounds and decals.</summary>
public enum Type_SoundInfo
{
    NoSurface,
    Dirt,
    Grass,
    Metal,
    Concrete,
    Water,
}
