/*
 * Completes its tutorial step for the local player when a bot is purchased.
 */
using UnityEngine;

public class TutorialBotPurchasedTrigger : TutorialTriggerComponent
{
    public void OnBotPurchased()
    {
        SetComplete(PlayerControlClient.localPlayer);
    }
}
