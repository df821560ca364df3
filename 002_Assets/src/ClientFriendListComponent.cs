// SKELETON
public class ClientFriendListComponent
{
}
