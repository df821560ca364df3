// SKELETON
public class TUUINetworkEvent
{
}
