/// <summary>The hangar tutorials.</summary>
public static class LCTutorialUI
{
    public enum TutorialType
    {
        Status,
        Tuning,
        Resprays,
        Foundry,
        Store,
    }
}
