/// <summary>
/// Values to register an objective listener with (Objectives.RegisterListener's value): All
/// listens to every value the objective takes.
/// </summary>
public static class ObjectiveListenerValue
{
    public const int All = 0;
}
