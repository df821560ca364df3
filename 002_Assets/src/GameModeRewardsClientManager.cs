// SKELETON
public class GameModeRewardsClientManager
{
}
