// SKELETON
public class PersistentMatchmakingData
{
}
