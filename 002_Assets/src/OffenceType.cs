/// <summary>What a player is reported for.</summary>
public enum OffenceType
{
    None,
    Cheating,
    Harassment,
    OffensiveName,
    Other,
}
