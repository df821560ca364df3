// SKELETON
public class UICriticalNotificationEvent
{
}
