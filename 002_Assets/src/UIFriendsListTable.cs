/// <summary>The friends list's table of sections (friends, invitations).</summary>
public class UIFriendsListTable : UITable
{
}
