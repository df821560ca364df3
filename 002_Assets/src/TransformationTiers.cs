/// <summary>How far a bot's transformation has come.</summary>
public enum TransformationTiers
{
    Invalid = -1,
    Base,
    MobileWarrior,
    TechTier1,
}
