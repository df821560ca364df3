/*
 * A confirmation popup scene: each button raises its static event when a handler is subscribed,
 * then closes its own scene through the event dispatcher.
 */
using UnityEngine;
using System;

public class UIBundleConfirmation : TUUIBaseScene
{
    public UIBundleConfirmation()
    {
    }

    /// <summary>
    /// Static, so handlers hear clicks from every instance.
    /// </summary>
    public static event Action OnCancelClicked;
    public static event Action OnConfirmClicked;

    private void Awake()
    {
        m_cleanCategory = false;
    }

    public void CancelButtonClicked()
    {
        if (OnCancelClicked != null)
        {
            OnCancelClicked();
        }
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, false), true);
    }

    public void ConfirmButtonClicked()
    {
        if (OnConfirmClicked != null)
        {
            OnConfirmClicked();
        }
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, false), true);
    }
}
