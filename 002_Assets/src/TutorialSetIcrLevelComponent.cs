/// <summary>
/// Tutorial action that holds a chosen Icr level, Level1 or Level2.
/// </summary>
public class TutorialSetIcrLevelComponent : TutorialActionComponent
{
    public enum Level {Level1 = 0, Level2 = 1}

    public Level level;
}
