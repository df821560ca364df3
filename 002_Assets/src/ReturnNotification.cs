// SKELETON
public class ReturnNotification
{
}
