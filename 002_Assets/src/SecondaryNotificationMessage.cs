// SKELETON
public class SecondaryNotificationMessage
{
}
