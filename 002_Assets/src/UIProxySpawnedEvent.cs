// SKELETON
public class UIProxySpawnedEvent
{
}
