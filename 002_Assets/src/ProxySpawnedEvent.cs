// SKELETON
public class ProxySpawnedEvent
{
}
