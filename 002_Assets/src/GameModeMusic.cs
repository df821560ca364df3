// SKELETON
public class GameModeMusic
{
}
