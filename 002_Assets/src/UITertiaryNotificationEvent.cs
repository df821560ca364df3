// SKELETON
public class UITertiaryNotificationEvent
{
}
