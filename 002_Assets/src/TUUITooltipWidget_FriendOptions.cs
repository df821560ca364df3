/*
 * Options menu for a friends-list entry. Each frame it pins itself to its initiator's world
 * position instead of the mouse. It finds the UIFriendsList above the initiator once and forwards
 * challenge, invite, message and remove clicks to it, then destroys itself at once. Selecting a
 * friend or scrolling just closes it.
 */
using System;
using UnityEngine;

public class TUUITooltipWidget_FriendOptions : TUUITooltipWidget
{
	private UIFriendsList friendsListComponent;

	protected override void UpdatePosition()
	{
		if (this.m_Initiator != null)
		{
            this.Reposition();
		}
	}

    public override void Reposition()
    {
        if (!this.m_Initiator)
            return;
        if (!this.friendsListComponent)
        {
            // The lookup result is cached, so later calls reuse it.
            this.friendsListComponent = GameObjectExtensions.GetComponentInParents<UIFriendsList>(this.m_Initiator, true);
        }
        // World position is copied, so offsets don't apply.
        Vector3 newlocation = this.m_Initiator.transform.position;
        this.gameObject.transform.position = newlocation;
    }

	private void OnChallenge()
	{
		this.friendsListComponent.ChallengeButtonClicked(base.gameObject);
		// The menu passed to the handler carries the initiator's name, which the base initiator
		// setter gave it.
		UnityEngine.Object.DestroyImmediate(base.gameObject);
	}

	private void OnGroupInvite()
	{
		this.friendsListComponent.InviteToGroupButtonClicked(base.gameObject);
		UnityEngine.Object.DestroyImmediate(base.gameObject);
	}

	private void OnPrivateMessage()
	{
		this.friendsListComponent.PrivateMessageButtonClicked(base.gameObject);
		UnityEngine.Object.DestroyImmediate(base.gameObject);
	}

	private void OnRemoveFriend()
	{
		this.friendsListComponent.RemoveFriendButtonClicked(base.gameObject);
		UnityEngine.Object.DestroyImmediate(base.gameObject);
	}

	private void OnFriendSelectButtonClick()
	{
		UnityEngine.Object.DestroyImmediate(base.gameObject);
	}

	private void OnScroll()
	{
		UnityEngine.Object.DestroyImmediate(base.gameObject);
	}
}
