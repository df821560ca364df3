/*
 * Shows mentor-panel messages on the client when the server announces or assigns a guest bot to
 * this player's faction. Each message sets a dismiss time, and Update hides the text once that
 * time passes. When the local player is the one assigned, IGameUI's guest bot override is set,
 * which GameModeVoteSystem then checks.
 */
using WelreLia;
using UnityEngine;

public class GuestBotManagerClient : uLink.MonoBehaviour
{
    /// <summary>
    /// A value of 0 means no message is waiting to be dismissed.
    /// </summary>
    float messageDismissTime;
    public float messageDisplayTime = 10;

    void Update()
    {
        if (messageDismissTime != 0 && Time.time > messageDismissTime)
        {
            messageDismissTime = 0;
            UITutorialMentorPanels.Instance.HideMentorText();
        }
    }

    [RPC]
    void GuestBotAvailable(Bot botId, Faction faction)
    {
        if (faction == RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true))
        {
            UITutorialMentorPanels.Instance.AddDialogue(botId, TextID.GuestBotVoteJoin, null);
            // With Time.time at 50 and the default display time of 10, the text hides on the first
            // Update after 60.
            messageDismissTime = Time.time + messageDisplayTime;
        }
    }

    [RPC]
    void GuestBotAssigned(Bot botId, Faction faction, uLink.NetworkViewID viewID)
    {
        // Only same-faction announcements with an assigned view are handled.
        if (faction == RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true) && viewID != uLink.NetworkViewID.unassigned)
        {
            uLink.NetworkView netView = uLink.NetworkView.Find(viewID);
            if (netView)
            {
                DisplayNameProviderClient displayName = ReferenceExtensions.GetComponentInParentsOrChildren<DisplayNameProviderClient>(netView.gameObject);
                if (displayName)
                {
                    // The dismiss timer is set only when a display name was found, and the name is
                    // prefixed to the message.
                    UITutorialMentorPanels.Instance.AddDialogue(botId, TextID.GuestBotVoteWin, displayName.displayName.DisplayNamePlain+" : ");
                    messageDismissTime = Time.time + messageDisplayTime;
                }

                uLink.NetworkView selfView = uLink.NetworkView.Get(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject);
                // The override is set only when the assigned view is the local player's own.
                if (selfView == netView)
                {
                    IGameUI.SetGuestBotOverride();
                }
            }
        }
    }
}
