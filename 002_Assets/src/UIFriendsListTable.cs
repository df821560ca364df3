// SKELETON
public class UIFriendsListTable
{
}
