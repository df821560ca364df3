// SKELETON
public enum EnergonQuestDifficulty
{
}
