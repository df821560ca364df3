// SKELETON
public class UISecondaryNotificationEvent
{
}
