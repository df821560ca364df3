// SKELETON
public class MatchmakingTypeUtils
{
}
