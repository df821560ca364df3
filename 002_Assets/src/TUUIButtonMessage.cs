/*
 * Sends a named message from a button to a target object, and optionally to every transform under
 * it. It uses SendMessage, or SendMessageUpwards when sendUpwards is set, so ancestors also get a
 * chance to receive it. The payload is m_initiator when one is assigned, otherwise this button's
 * own GameObject. Receivers are optional, so a missing handler is not an error.
 */
using UnityEngine;

/// <summary>
/// Send a chosen message up through the transform hierarchy
/// </summary>
public class TUUIButtonMessage : UIButtonMessage {

    public bool sendUpwards = false;

    [SerializeField] private GameObject m_initiator;

    /// <summary>
    /// Send the notification.
    /// </summary>

    override protected void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        // An empty target falls back to this object, and the assignment stays on the field for
        // later sends.
        if (target == null) target = gameObject;

        if (sendUpwards)
        {
            if (includeChildren)
            {
                // GetComponentsInChildren includes the target's own transform, so the target is
                // messaged too. With sendUpwards each child's call climbs through shared
                // ancestors, so an ancestor receives the message once per descendant.
                Transform[] transforms = target.GetComponentsInChildren<Transform>();

                for (int i = 0, imax = transforms.Length; i < imax; ++i)
                {
                    Transform t = transforms[i];
                    t.gameObject.SendMessageUpwards(functionName, m_initiator != null ? m_initiator : gameObject, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                target.SendMessageUpwards(functionName, m_initiator != null ? m_initiator : gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            if (string.IsNullOrEmpty(functionName)) return;
            if (target == null) target = gameObject;

            if (includeChildren)
            {
                Transform[] transforms = target.GetComponentsInChildren<Transform>();

                for (int i = 0, imax = transforms.Length; i < imax; ++i)
                {
                    Transform t = transforms[i];
                    t.gameObject.SendMessage(functionName, m_initiator != null ? m_initiator : gameObject, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                target.SendMessage(functionName, m_initiator != null ? m_initiator : gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
