// SKELETON
public class GameModeRequirements
{
}
