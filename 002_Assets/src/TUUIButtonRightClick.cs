/*
 * Calls the inherited Send only for clicks with touch id -2.
 */
using UnityEngine;

public class TUUIButtonRightClick : UIButtonMessage
{
    private void OnClick()
    {
        if (base.enabled && (trigger == Trigger.OnClick) && (UICamera.currentTouchID == -2))
        {
            Send();
        }
    }
}
