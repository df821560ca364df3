/// <summary>Tier of an award or achievement.</summary>
public enum AwardTiers
{
    Complete,
}
