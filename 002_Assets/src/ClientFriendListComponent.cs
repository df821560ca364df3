/*
 * Mirrors the character data's friendList and friendInviteList: Start takes the current arrays and
 * registers change handlers that swap in each new array and pass it to the subscribed events.
 * Start has to run before SendFriendInvite, RemoveFriend or MaxFriendCount are useful, because
 * characterData is read there. SendFriendInvite checks in a fixed order, answers the first failure
 * at once through the callback, and only when every check passes stores the callback and calls the
 * server. Answers and removals only flag the entry and send an RPC; the arrays change when the
 * server's update reaches the change handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps a client copy of the character's friend list and friend invitations, checks a new
/// invitation locally before it goes to the server, and sends removals and answers to invitations.
/// </summary>
public class ClientFriendListComponent : uLink.MonoBehaviour
{
    public DisplayNameProviderClient displayNameProvider;

    public event Action<IEnumerable<Friend>> OnFriendsChanged;
    public event Action<IEnumerable<FriendInvite>> OnFriendInvitesChanged;

    private CharacterData characterData;
    private Friend[] allFriends = new Friend[0];
    private FriendInvite[] allInvites = new FriendInvite[0];
    /// <summary>
    /// Non-null while an invitation waits for the server's answer; it blocks a second
    /// SendFriendInvite until SendFriendInviteResp clears it.
    /// </summary>
    private Action<SendFriendInviteResponse> lastSendInviteCallback;

    public int MaxFriendCount
    {
        // Before Start has set characterData this is 0, so any invitation fails with
        // NOT_ENOUGH_SPACE (an empty list's Length 0 is already >= 0).
        get { return characterData != null ? characterData.maxFriendCount : 0; }
    }

    public IEnumerable<Friend> ListFriends()
    {
        return allFriends.AsEnumerable();
    }

    public IEnumerable<FriendInvite> ListFriendInvites()
    {
        return allInvites.AsEnumerable();
    }

    private void Start()
    {
        characterData = GetComponent<NetworkUserClientState>().Character;
        if (displayNameProvider == null)
        {
            displayNameProvider = GetComponent<DisplayNameProviderClient>();
        }
        allFriends = characterData.friendList;
        allInvites = characterData.friendInviteList;
        characterData.AddChangeHandler("friendList", delegate(object subject, StringBuilder property, object oldValue, object newValue)
        {
            // A null or non-Friend[] value becomes an empty array, so Length and Any in the checks
            // never meet null.
            allFriends = newValue as Friend[] ?? new Friend[0];
            if (OnFriendsChanged != null)
            {
                OnFriendsChanged(allFriends);
            }
        });
        characterData.AddChangeHandler("friendInviteList", delegate(object subject, StringBuilder property, object oldValue, object newValue)
        {
            // Same null guard as the friend list, for the invitation array.
            allInvites = newValue as FriendInvite[] ?? new FriendInvite[0];
            if (OnFriendInvitesChanged != null)
            {
                OnFriendInvitesChanged(allInvites);
            }
        });
    }

    public void SendFriendInvite(string displayName, Action<SendFriendInviteResponse> callback)
    {
        // One invitation at a time: the server's answer completes the stored callback.
        if (lastSendInviteCallback != null)
        {
            callback(SendFriendInviteResponse.INVITE_CURRENTLY_IN_PROGRESS);
            return;
        }
        // Space is checked before the name: with a limit of 50 and 50 friends the answer is
        // NOT_ENOUGH_SPACE even for an invalid name.
        if (allFriends.Length >= MaxFriendCount)
        {
            callback(SendFriendInviteResponse.NOT_ENOUGH_SPACE);
            return;
        }
        if (!DisplayNameValidator.IsValidNewDisplayName(displayName))
        {
            callback(SendFriendInviteResponse.NAME_INVALID);
            return;
        }
        // Every later comparison uses normalised names on both sides, so two spellings that
        // normalise alike count as the same player.
        string normalised = DisplayNameValidator.ToNormalisedDisplayName(displayName);
        if (displayNameProvider != null && normalised == displayNameProvider.displayName.DisplayNameNormalised)
        {
            callback(SendFriendInviteResponse.IS_SELF);
            return;
        }
        if (allFriends.Any(f => DisplayNameValidator.ToNormalisedDisplayName(f.displayName) == normalised))
        {
            callback(SendFriendInviteResponse.ALREADY_A_FRIEND);
            return;
        }
        if (allInvites.Any(i => DisplayNameValidator.ToNormalisedDisplayName(i.displayName) == normalised))
        {
            callback(SendFriendInviteResponse.HAS_MATCHING_INVITE);
            return;
        }
        // The ignore list is read from characterData each time; no copy of it is kept here.
        if (characterData.ignoreList.Any(i => DisplayNameValidator.ToNormalisedDisplayName(i.displayName) == normalised))
        {
            callback(SendFriendInviteResponse.ON_IGNORE_LIST);
            return;
        }
        lastSendInviteCallback = callback;
        networkView.RPC("SendFriendInvite", uLink.RPCMode.Server, displayName);
    }

    [RPC]
    private void SendFriendInviteResp(SendFriendInviteResponse result)
    {
        // The field is cleared before the callback runs, so the callback may start the next
        // invitation itself.
        Action<SendFriendInviteResponse> callback = lastSendInviteCallback;
        lastSendInviteCallback = null;
        if (callback != null)
        {
            callback(result);
        }
    }

    public void AcceptFriendInvite(FriendInvite invite)
    {
        AnswerInvite(invite, true);
    }

    public void RejectFriendInvite(FriendInvite invite)
    {
        AnswerInvite(invite, false);
    }

    private void AnswerInvite(FriendInvite invite, bool accept)
    {
        // The invitation stays listed until the server sends the new list.
        invite.pendingRemoval = true;
        networkView.RPC("AnswerFriendInvite", uLink.RPCMode.Server, invite.id, accept);
    }

    public RemoveFriendResponse RemoveFriend(string displayName)
    {
        string normalised = DisplayNameValidator.ToNormalisedDisplayName(displayName);
        // A name that cannot be normalised is reported as NAME_NOT_FOUND without scanning the
        // list.
        if (normalised == null)
        {
            return RemoveFriendResponse.NAME_NOT_FOUND;
        }
        foreach (Friend friend in allFriends)
        {
            if (DisplayNameValidator.ToNormalisedDisplayName(friend.displayName) == normalised)
            {
                // Only the first friend whose name matches is flagged and sent; the loop returns
                // at once.
                friend.pendingRemoval = true;
                networkView.RPC("RemoveFriend", uLink.RPCMode.Server, friend.id);
                return RemoveFriendResponse.SUCCESS;
            }
        }
        return RemoveFriendResponse.NOT_A_FRIEND;
    }
}
