// SKELETON
public class TUUUINotificationManager
{
}
