/*
 * Opens the fanfare screen on Popup1 and hides the HUD and both social panels. DoActions itself
 * never marks the component complete; only OnFanfareClosed does that.
 */
using UnityEngine;
using Logging;

public class TutorialFanfareComponent : TutorialActionComponent
{
    public override void DoActions(GameObject a, params object[] data)
    {
		// Close anything that might be overlapping with the fanfare
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIFanfareScreenV3", TUUILayer.Popup1, false), true);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UIHud", false), true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UISocialRight", false), true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UISocialLeft", false), true);
    }

    /// <summary>
    /// Completes for the local player, not for the object DoActions received.
    /// </summary>
    private void OnFanfareClosed()
    {
        SetComplete(PlayerControlClient.localPlayer);
    }
}
