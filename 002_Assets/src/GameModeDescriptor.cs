// SKELETON
public class GameModeDescriptor
{
}
