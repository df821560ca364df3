// SKELETON
public class PlayerSpawnManagerBase
{
}
