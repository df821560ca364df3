// SKELETON
public class LastFriendInviteEvent
{
}
