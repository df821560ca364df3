// SKELETON
public class ProxyAddedEvent
{
}
