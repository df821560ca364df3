/*
 * Holds a friend invite and whether it was accepted, for one friends-list row.
 */
using Jboy;
using Logging;
using UnityEngine;

public class UIInviteRow : UIFriendsListRow
{
    public FriendInvite invite;
    public bool inviteAccepted;

    private void Start()
    {
    }
}
