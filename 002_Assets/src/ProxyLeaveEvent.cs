// SKELETON
public class ProxyLeaveEvent
{
}
