// SKELETON
public class UIProxyLeaveEvent
{
}
