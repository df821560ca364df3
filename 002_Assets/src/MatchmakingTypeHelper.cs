// SKELETON
public class MatchmakingTypeHelper
{
}
