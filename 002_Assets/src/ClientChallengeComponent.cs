using Assets.Scripts.Game.Events.Systems;
using Logging;
using System;
using UnityEngine;
using DisplayName = PlayerDisplayName;

/// <summary>
/// Client side of player challenges. It holds at most one outgoing and one incoming invite. Most
/// server RPC handlers do nothing when the matching invite is null, so late or repeated messages
/// are ignored.
/// </summary>
public class ClientChallengeComponent : uLink.MonoBehaviour
{
  public bool ShowGameModeInfoText
  {
    get
    {
      return showGameModeInfoText;
    }
  }

  private void Start()
  {
  }

  /// <summary>
  /// Local failures are reported through onResult at once, without contacting the server. If the
  /// local checks pass, the result arrives later through ClientSentChallengeResp.
  /// </summary>
  public void SendChallengeInvite(string displayName, Action<ChallengeSendResponse> onResult)
  {
    // A stored callback or an invite in either direction blocks a new send, so a player takes part
    // in only one challenge at a time.
    if(lastChallengeInviteCallback != null || outgoingChallengeInvite != null || incomingChallengeInvite != null)
    {
      onResult(ChallengeSendResponse.SENDER_CHALLENGE_IN_PROGRESS);
      return;
    }

    if(!DisplayName.IsValidNewDisplayName(displayName))
    {
      onResult(ChallengeSendResponse.NAME_INVALID);
      return;
    }

    // The check uses the normalised form of the name, so different spellings of the player's own
    // name still count as self.
    string toNormalisedDisplayName = DisplayName.ToNormalisedDisplayName(displayName);
    if(toNormalisedDisplayName == displayNameProvider.displayName.DisplayNamePlain)
    {
      onResult(ChallengeSendResponse.IS_SELF);
      return;
    }

    // State is set before the RPC goes out, so a quick reply finds the invite and the callback
    // already in place.
    outgoingChallengeInvite = new ChallengeInvite();
    outgoingChallengeInvite.senderDisplayName = displayNameProvider.displayName.DisplayNamePlain;
    outgoingChallengeInvite.receiverDisplayName = toNormalisedDisplayName;
    outgoingChallengeInvite.timeSent = System.DateTime.UtcNow;
    lastChallengeInviteCallback = onResult;
    // The name as typed is sent alongside the invite, which carries the normalised name.
    networkView.RPC("SendChallenge", uLink.RPCMode.Server, outgoingChallengeInvite, displayName);
  }

  /// <summary>
  /// This clears local state only. CancelChallengeButtonClicked tells the server separately.
  /// </summary>
  [RPC]
  private void SenderCancelChallengeOnClient()
  {
    if(outgoingChallengeInvite != null)
    {
      IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeYouCancel), outgoingChallengeInvite.receiverDisplayName));
      outgoingChallengeInvite = null;
      lastChallengeInviteCallback = null;
    }
  }

  /// <summary>
  /// The callback is invoked for every response. On SUCCESS and SENDER_CHALLENGE_IN_PROGRESS it
  /// stays stored, which blocks new sends until the invite is answered, cancelled or times out.
  /// </summary>
  [RPC]
  private void ClientSentChallengeResp(ChallengeSendResponse challengeResponse)
  {
    if(lastChallengeInviteCallback != null)
    {
      lastChallengeInviteCallback(challengeResponse);
    }

    switch(challengeResponse)
    {
      case ChallengeSendResponse.SUCCESS:
        return;
      case ChallengeSendResponse.SENDER_CHALLENGE_IN_PROGRESS:
        return;
      case ChallengeSendResponse.NAME_INVALID:
        break;
      case ChallengeSendResponse.IS_SELF:
        break;
      // Any response not listed ends the outgoing challenge and closes the challenge screen.
      default:
        lastChallengeInviteCallback = null;
        outgoingChallengeInvite = null;
        TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIChallengeScreen"));
        return;
    }
  }

  [RPC]
  private void AnswerChallengeResponse(bool accepted)
  {
    if(outgoingChallengeInvite != null)
    {
      // On accept the outgoing invite is kept, because StartChallengeButtonClicked requires it
      // before it picks a game mode.
      if(accepted)
      {
        IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeFriendUserAccepted), outgoingChallengeInvite.receiverDisplayName));
        TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIChallengeScreen", TUUILayer.PopupTierProgress));
        return;
      }
      else
      {
        IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeUserDeclined), outgoingChallengeInvite.receiverDisplayName));
        lastChallengeInviteCallback = null;
        outgoingChallengeInvite = null;
      }
    }
  }

  /// <summary>
  /// Does nothing unless an outgoing invite exists and a game mode was chosen.
  /// </summary>
  public void StartChallengeButtonClicked(IGameMode gameMode, bool showGameModeInfoText)
  {
    if(outgoingChallengeInvite != null && gameMode != null)
    {
      this.showGameModeInfoText = showGameModeInfoText;
      TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIChallengeScreen"));
      networkView.RPC("GoToChallenge", uLink.RPCMode.Server, gameMode.Id, this.showGameModeInfoText);
    }
  }

  public void CancelChallengeButtonClicked()
  {
    // Local state is cleared first, while the receiver name is still available for the chat
    // notice.
    SenderCancelChallengeOnClient();
    networkView.RPC("RequestCancelChallenge", uLink.RPCMode.Server, ChallengeCancelledReason.SENDER_CANCELLED);
    TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIChallengeScreen"));
  }

  [RPC]
  private void OutgoingChallengeHasTimedOut()
  {
    if(outgoingChallengeInvite != null)
    {
      IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeInviteUserExpired), outgoingChallengeInvite.receiverDisplayName));
      lastChallengeInviteCallback = null;
      outgoingChallengeInvite = null;
    }
  }

  [RPC]
  private void ClientIncomingChallenge(ChallengeInvite eventChallengeInvite)
  {
    if(incomingChallengeInvite != null)
    {
      Logger.Warning(SocialLog.CHALLENGE, new object[]
      {
        "You Already Have An Incoming Challenge in Progress!"
      });
      DeclineChallengeInvite();
      return;
    }

    // When two players challenge each other, the earlier invite wins. If ours was sent before
    // theirs, theirs is not taken up.
    if(outgoingChallengeInvite != null && DateTime.Compare(outgoingChallengeInvite.timeSent, eventChallengeInvite.timeSent) < 0)
    {
      Logger.Warning(SocialLog.CHALLENGE, new object[]
      {
        "Incoming Challenge Received, but you sent an outgoing one first - so ignore it"
      });
      DeclineChallengeInvite();
      return;
    }

    incomingChallengeInvite = eventChallengeInvite;
    IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeInvitation), eventChallengeInvite.senderDisplayName));
    // The toast may replace other toasts, but it never overwrites a challenge toast that is
    // already showing.
    TUUIRoot.instance.DispatchEvent(new TUEventChallengeInviteToastPopUp
    {
      toastType = TUUIToastPopUp.ToastType.ChallengeInvite,
      challengeComponent = this,
      eventChallengeInvite = eventChallengeInvite,
      overrideAny = true,
      singleInstance = true,
      singleInstanceDontOverwrite = true
    });
    Logger.Warning(SocialLog.CHALLENGE, new object[]
    {
      "ClientIncomingChallenge received from: " + eventChallengeInvite.senderDisplayName
    });
  }

  public void AcceptChallengeInvite()
  {
    if(incomingChallengeInvite != null)
    {
      Logger.Warning(SocialLog.CHALLENGE, new object[]
      {
        "accept challenge"
      });
      IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeYouAccepted), incomingChallengeInvite.senderDisplayName));
      // Unlike decline, accept leaves incomingChallengeInvite set. Further incoming challenges are
      // then turned away until IncomingChallengeCancelled clears it.
      AnswerChallengeInvite(true);
    }
  }

  public void DeclineChallengeInvite()
  {
    if(incomingChallengeInvite != null)
    {
      Logger.Warning(SocialLog.CHALLENGE, new object[]
      {
        "decline challenge"
      });
      IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeInvitationDeclined), incomingChallengeInvite.senderDisplayName));
      // The answer has to be sent before the field is cleared, because AnswerChallengeInvite sends
      // the stored invite.
      AnswerChallengeInvite(false);
      incomingChallengeInvite = null;
    }
  }

  private void AnswerChallengeInvite(bool accepted)
  {
    if(incomingChallengeInvite != null)
    {
      networkView.RPC("ServerAnswerChallengeInvite", uLink.RPCMode.Server, accepted, incomingChallengeInvite);
    }
  }

  [RPC]
  private void SetShowGameModeInfoText(bool showGameModeInfoText)
  {
    this.showGameModeInfoText = showGameModeInfoText;
  }

  [RPC]
  private void IncomingChallengeCancelled(ChallengeCancelledReason challengeCancelReason)
  {
    // Nothing happens without an incoming invite. The sender name is read for the notice before
    // the field is cleared below.
    if(incomingChallengeInvite != null)
    {
      Logger.Info(SocialLog.CHALLENGE, new object[]
      {
        "Challenge Reply from Different Sender or Receiver"
      });
      switch(challengeCancelReason)
      {
        case ChallengeCancelledReason.SERVICE_UNAVAILABLE:
          IGameUI.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxSystemServerUnavailable));
          break;
        case ChallengeCancelledReason.TIME_OUT:
          IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeInviteExpired), incomingChallengeInvite.senderDisplayName));
          break;
        case ChallengeCancelledReason.SENDER_CANCELLED:
          IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeUserCancel), incomingChallengeInvite.senderDisplayName));
          break;
        case ChallengeCancelledReason.SENDER_WENT_OFFLINE:
          IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeSenderOffline), incomingChallengeInvite.senderDisplayName));
          break;
        case ChallengeCancelledReason.SENDER_LEFT_GROUP:
          IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeCancelledYouReceiveSenderNotLeader), incomingChallengeInvite.senderDisplayName));
          break;
        case ChallengeCancelledReason.RECEIVER_LEFT_GROUP:
          IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeCancelledYouReceiveYouNotLeader), incomingChallengeInvite.senderDisplayName));
          break;
        default:
          IGameUI.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeInviteExpired), incomingChallengeInvite.senderDisplayName));
          break;
      }
      incomingChallengeInvite = null;
      TUUIRoot.instance.DispatchEvent(new InviteResultChallengeResultEvent());
    }
  }

  public DisplayNameProviderClient displayNameProvider;
  private ChallengeInvite incomingChallengeInvite;
  private ChallengeInvite outgoingChallengeInvite;
  private bool showGameModeInfoText;
  private Action<ChallengeSendResponse> lastChallengeInviteCallback;
}
