/*
 * Challenge invite toast that shows the sender's name and sends an accept or decline through the
 * challenge component from the event. The Y and N keys act like the yes and no buttons unless chat
 * has input focus, and any challenge result event hides the toast.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class TUUIToastPopUpChallenge : TUUIToastPopUpBase
{
    private TUEventChallengeInviteToastPopUp challengeEventData;
    public UILabel labelTitle;
    public UILabel labelExplanation;
    public UILabel labelPlayerName;
    
    public TUUIToastPopUpChallenge()
    {
    }

    public override void OnInit(TUEventToastPopUp theEvent)
    {
        this.challengeEventData = (TUEventChallengeInviteToastPopUp)theEvent;
        // Any InviteResultChallengeResultEvent hides this toast, whichever challenge it refers to.
        EventDispatcher.instance.AddEventListener<InviteResultChallengeResultEvent>(this, this.ChallengeCancelled);
        this.labelTitle.text = TextManager.Text(TextID.UIGameChallengeToastPopupTitle);
        this.labelExplanation.text = "Accept Challenge from";
        // The name is appended after the fixed prompt text, for example a sender named Rook shows
        // as "Rook?".
        this.labelPlayerName.text = this.challengeEventData.eventChallengeInvite.senderDisplayName + "?";
    }

    private void Update()
    {
        // Key presses are ignored while typing in chat.
        if (InputManager.CurrentContext() == InputToAction.InputContext.Chat)
        {
            return;
        }
        // Y is checked first, so if both keys read as pressed in one frame the invite is accepted.
        if (InputManager.IsActionPressed(InputToAction.ActionIndex.YKey, InputToAction.InputContext.InGame))
        {
            this.OnYesClicked();
        }
        else if (InputManager.IsActionPressed(InputToAction.ActionIndex.NKey, InputToAction.InputContext.InGame))
        {
            this.OnNoClicked();
        }
    }

    public void OnYesClicked()
    {
        this.challengeEventData.challengeComponent.AcceptChallengeInvite();
        base.Hide();
    }

    public void OnNoClicked()
    {
        this.challengeEventData.challengeComponent.DeclineChallengeInvite();
        base.Hide();
    }

    /// <summary>
    /// Empty, so a repeated single-instance event leaves the shown invite unchanged.
    /// </summary>
    public override void ContentRefresh(TUEventToastPopUp theEvent)
    {
    }

    private void ChallengeCancelled(InviteResultChallengeResultEvent innerEvent)
    {
        this.Hide();
    }
}
