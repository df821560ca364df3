// SKELETON
public class ProxyAdded
{
}
