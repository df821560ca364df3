/// <summary>
/// The lobby's start-a-challenge request. Its Request enum names the action in the character's
/// action permissions (matched by the type's full name); the server sets its block bits.
/// </summary>
public static class LobbyMatchmakingStartChallenge
{
    [System.Flags]
    public enum Request
    {
    }
}
