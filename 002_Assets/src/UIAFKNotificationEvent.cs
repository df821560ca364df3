// SKELETON
public class UIAFKNotificationEvent
{
}
