// SKELETON
public class TUEventFriendListInviteToastPopUp
{
}
