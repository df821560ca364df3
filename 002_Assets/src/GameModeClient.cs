// SKELETON
public class GameModeClient
{
}
