// SKELETON
public class UpdateMatchmakingData
{
}
