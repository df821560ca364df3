// SKELETON
public class SecondaryNotification
{
}
