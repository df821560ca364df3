/// <summary>Tier of a game mode in the matchmaking panel.</summary>
public enum GameTier
{
    One,
    Two,
    Three,
    Complete,
}
