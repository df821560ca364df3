/*
 * Group invite toast that sends the player's accept or decline for the inviter through the
 * grouping user from the event. It listens for group invite result events for its whole life,
 * answers with the Y and N keys while chat lacks input focus, and declines when the base timeout
 * fires.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class TUUIToastPopUpGroupInvite : TUUIToastPopUpBase
{
    public UILabel labelName;
    private TUEventGroupInviteToastPopUp data;

    public override void OnInit(TUEventToastPopUp theEvent)
    {
        data = (TUEventGroupInviteToastPopUp)theEvent;
        labelName.text = string.Format(TextManager.Text(TextID.ToastAcceptInviteFrom), data.inviter);
    }

    private void Awake()
    {
        // Registered in Awake, before Init, and removed in InternalDestroy, which the base
        // OnDestroy calls.
        EventDispatcher.instance.AddEventListener<InviteResultGroupResultEvent>(this, HideGroupToast);
    }

    public override void InternalDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<InviteResultGroupResultEvent>(HideGroupToast);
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
        else 
        if (InputManager.IsActionPressed(InputToAction.ActionIndex.NKey, InputToAction.InputContext.InGame))
        {
            OnNoClicked();
        }
    }

    private void OnYesClicked()
    {
        base.Hide();
        data.groupingUser.ReplyToGroupInvitation(data.inviter, true);
    }

    private void OnNoClicked()
    {
        base.Hide();
        data.groupingUser.ReplyToGroupInvitation(data.inviter, false);
    }

    private void HideGroupToast(InviteResultGroupResultEvent innerEvent)
    {
        // An outside result event only hides the toast.
        base.Hide();
    }

    public override void ContentRefresh(TUEventToastPopUp theEvent)
    {
    }

    public override void OnTimeout()
    {
        // A timeout counts as a decline; the base destroys the object right after this returns.
        OnNoClicked();
    }
}
