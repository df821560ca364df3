// SKELETON
public class GameModeContext
{
}
