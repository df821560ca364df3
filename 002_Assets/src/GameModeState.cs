// SKELETON
public enum GameModeState
{
}
