// SKELETON
public class UIProxyInstantiatedEvent
{
}
