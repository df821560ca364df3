/// <summary>Difficulty of an energon quest.</summary>
public enum EnergonQuestDifficulty
{
    Easy,
    Medium,
    Hard,
}
