/*
 * Dispatches a TUUIEvent_CloseScene for sceneName when the configured trigger fires: on Start, on
 * click or on double click. Each handler returns unless the component is enabled and its own
 * trigger is the one selected.
 */
using UnityEngine;

public class TUUIButtonCloseScene : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnDoubleClick,
        OnStart
    }

    public Trigger trigger;
    public string sceneName;

    private void Start()
    {
        if ((!base.enabled) || (trigger != Trigger.OnStart))
        {
            return;
        }
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(sceneName, false), true);
    }

    protected void OnClick()
    {
        // A double click also sends OnClick, so this handler serves only the click trigger.
        if ((!base.enabled) || (trigger != Trigger.OnClick))
        {
            return;
        }
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(sceneName, false), true);
    }

    private void OnDoubleClick()
    {
        if ((!base.enabled) || (trigger != Trigger.OnDoubleClick))
        {
            return;
        }
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(sceneName, false), true);
    }
}
