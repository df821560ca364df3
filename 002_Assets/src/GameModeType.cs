// SKELETON
public enum GameModeType
{
}
