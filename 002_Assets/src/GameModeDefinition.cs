// SKELETON
public class GameModeDefinition
{
}
