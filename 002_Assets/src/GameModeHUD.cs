// SKELETON
public enum GameModeHUD
{
}
