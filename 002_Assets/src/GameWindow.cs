// SKELETON
public enum GameWindow
{
}
