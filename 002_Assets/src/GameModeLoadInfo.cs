// SKELETON
public class GameModeLoadInfo
{
}
