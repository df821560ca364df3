/// <summary>What a matchmaking request asks for.</summary>
public static class MatchmakerRequest
{
    public enum GameModeSelectionSets
    {
        None,
        AnyPvP,
        TDM,
        KOTH,
        CTF,
        EnergonQuest,
    }
}
