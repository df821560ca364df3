/// <summary>Where a player is in matchmaking; the order matters to the extension checks.</summary>
public enum MatchmakingState
{
    Connected,
    InLobby,
    CancelingToLobby,
    Queued,
    JoiningMatch,
}
