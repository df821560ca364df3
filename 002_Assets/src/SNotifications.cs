// SKELETON
public class SNotifications
{
}
