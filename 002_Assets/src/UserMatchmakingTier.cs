/// <summary>A player's matchmaking tier, from new to advanced.</summary>
public enum UserMatchmakingTier
{
    Invalid = -1,
    NewPlayer,
    IntermediatePlayer,
    AdvancedPlayer,
}
