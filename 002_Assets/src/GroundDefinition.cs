global using TerrainType = GroundDefinition.TerrainType;
/// <summary>What a vehicle drives on, for its sounds.</summary>
public static class GroundDefinition
{
    public enum TerrainType
    {
        Default,
        Dirt,
        Grass,
        Metal,
        Concrete,
        Water,
    }
}
