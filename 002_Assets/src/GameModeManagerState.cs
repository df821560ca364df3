// SKELETON
public enum GameModeManagerState
{
}
