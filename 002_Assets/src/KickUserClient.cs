/*
 * Relays the local away-from-keyboard state to the server and shows the inactivity warnings, kick
 * and abort notices that the server sends back by RPC. Handlers are attached in Awake and removed
 * in OnDestroy, each only when the InputManager instance exists.
 */
using UnityEngine;
using uLink;

public class KickUserClient : uLink.MonoBehaviour {
    private string strUserKickedChat = "Player returned to Hangar due to inactivity";
    void Awake() {
        this.SetupHandlers();
    }
    void OnDestroy() {
        this.UninstallHandlers();
    }

    /// <summary>
    /// Returns silently when no InputManager exists, so in that case no away or back events reach
    /// the server.
    /// </summary>
    public void SetupHandlers() {
        if (!InputManager.isInstantiated) {
            return;
        }
        InputManager.instance.GetDetectAwayFromKeyboard().OnPlayerAwayFromKeyboardEvent += OnUserAwayFromKeyboard;
        InputManager.instance.GetDetectAwayFromKeyboard().OnPlayerBackEvent += OnUserBack;
    }

    public void UninstallHandlers() {
        if (!InputManager.isInstantiated) {
            return;
        }
        InputManager.instance.GetDetectAwayFromKeyboard().OnPlayerAwayFromKeyboardEvent -= OnUserAwayFromKeyboard;
        InputManager.instance.GetDetectAwayFromKeyboard().OnPlayerBackEvent -= OnUserBack;
    }

    private void OnUserAwayFromKeyboard() {
        networkView.RPC("RPCUserIsAwayFromKeyboard", uLink.RPCMode.Server);
    }
    private void OnUserBack() {
        networkView.RPC("RPCUserIsBack", uLink.RPCMode.Server);
    }

    /// <summary>
    /// The serverShutdown flag takes precedence over the reason. A reason outside the three listed
    /// cases shows no notification.
    /// </summary>
    [RPC]
    void RPCKickUserWarning(KickUtility.KickType reason, int countdown, bool serverShutdown) {
        if (serverShutdown) {
            IGameUI.AFKNotification(TextID.UIGameAFKServerShutdownLabel, TextID.UIGameAFKServerShutdownDesc, reason, countdown);
        } else {
            switch (reason) {
                case KickUtility.KickType.KICK_TO_HANGAR:
                    IGameUI.AFKNotification(TextID.UIGameAFKLabel, TextID.UIGameAFKDesc, reason, countdown);
                    break;
                case KickUtility.KickType.LOGOUT:
                    IGameUI.AFKNotification(TextID.UIGameAFKLabel, TextID.UIGameLogoutWarning, reason, countdown);
                    break;
                case KickUtility.KickType.SERVER_SHUTDOWN:
                    IGameUI.AFKNotification(TextID.UIGameAFKServerShutdownLabel, TextID.UIGameAFKServerShutdownDesc, reason, countdown);
                    break;
            }
        }
    }
    /// <summary>
    /// Posts the fixed inactivity text to local chat before sending the client to the hangar; the
    /// reason argument is not used.
    /// </summary>
    [RPC]
    void RPCKickUserFinalMessage(KickUtility.KickType reason) {
        IGameUI.GetChat().LocalSystemMessage(strUserKickedChat, null, SystemMessageType.All);
        IGameUI.AFKKickingClientToHangar();
    }
    [RPC]
    void RPCKickUserAborted() {
        IGameUI.ReturnToKeyboardNotification();
    }
    /// <summary>
    /// The countdown is formatted into the warning template; for example, 30 fills the text's
    /// placeholder with 30.
    /// </summary>
    [RPC]
    void RPCWarn_ServerShutdown(int countdown) {
        IGameUI.AFKServerShutdownWarning(TextManager.Text(TextID.UIGameAFKServerShutdownLabel), string.Format(TextManager.Text(TextID.UIGameAFKServerWarning), countdown));
    }
}
