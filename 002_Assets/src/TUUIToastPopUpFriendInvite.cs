/*
 * Friend invite toast that shows the inviter's name and reports the player's answer to the friends
 * list from the event. The Y and N keys answer while chat lacks input focus, and the toast starts
 * hiding before the answer is sent.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class TUUIToastPopUpFriendInvite : TUUIToastPopUpBase
{
    public UILabel labelName;
    private TUEventFriendListInviteToastPopUp data;
    
    public TUUIToastPopUpFriendInvite()
    {
    }

    public override void OnInit(TUEventToastPopUp theEvent)
    {
        data = (TUEventFriendListInviteToastPopUp)theEvent;
        // The localised text is a format pattern, with the inviter filling its placeholder.
        labelName.text = string.Format(TextManager.Text(TextID.ToastAcceptInviteFrom), data.inviter);
    }

    private void Update()
    {
        if (InputManager.CurrentContext() == InputToAction.InputContext.Chat)
        {
            return;
        }
        if (InputManager.IsActionPressed(InputToAction.ActionIndex.YKey, InputToAction.InputContext.InGame))
        {
            OnYesClicked();
        }
        else if (InputManager.IsActionPressed(InputToAction.ActionIndex.NKey, InputToAction.InputContext.InGame))
        {
            OnNoClicked();
        }
    }

    private void OnYesClicked()
    {
        // Hide only starts the reverse tweens or queues destruction, so the reply on the next line
        // still runs.
        this.Hide();
        data.friendsList.ToastInviteResponse(data.inviter, true);
    }

    private void OnNoClicked()
    {
        this.Hide();
        data.friendsList.ToastInviteResponse(data.inviter, false);
    }

    public override void ContentRefresh(TUEventToastPopUp theEvent)
    {
    }
}
