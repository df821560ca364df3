// SKELETON
public class GameModeExtrasWatcher
{
}
