/// <summary>The ground bridge that sends players to a game mode of a tier.</summary>
public static class GroundBridgeTeleporter
{
    public enum Tier
    {
        One,
        Two,
        Three,
    }
}
