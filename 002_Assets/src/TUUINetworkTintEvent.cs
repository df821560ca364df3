// SKELETON
public class TUUINetworkTintEvent
{
}
