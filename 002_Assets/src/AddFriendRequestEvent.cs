// SKELETON
public class AddFriendRequestEvent
{
}
