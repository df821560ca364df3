// SKELETON
public class TUUICloseRadialMenuOpenFriendInvite
{
}
