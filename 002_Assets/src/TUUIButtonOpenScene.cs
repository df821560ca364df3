/*
 * Dispatches a TUUIEvent_OpenScene for sceneName, passing hidden. The scene opens into parent when
 * one is set and into layer otherwise. Only the OnStart and OnClick triggers have handlers here,
 * and clicks count only for touch id -1. With closeOnToggleUnselected, a click on a toggle
 * TUUIButton that is not selected when the click arrives dispatches TUUIEvent_CloseScene instead.
 */
using UnityEngine;

public class TUUIButtonOpenScene : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
        OnStart
    }

    public TUUILayer layer = TUUILayer.BASE;
    public Transform parent = null;
    public string sceneName;
    public bool hidden = false;
    public Trigger trigger;
    public bool closeOnToggleUnselected;

    private void Start()
    {
        if (base.enabled && (trigger == Trigger.OnStart))
        {
            EventDispatcher.instance.DispatchEvent(
                parent == null 
                ? new TUUIRoot.TUUIEvent_OpenScene(sceneName, layer, hidden) 
                : new TUUIRoot.TUUIEvent_OpenScene(sceneName, parent, hidden), 
                true);
        }
    }

    protected void OnClick()
    {
        if (base.enabled && (trigger == Trigger.OnClick) && (UICamera.currentTouchID == -1))
        {
            // Set once the close event is sent, so the open event is skipped for that click.
            bool gotClosePass = false;
            if (closeOnToggleUnselected)
            {
                TUUIButton button = gameObject.GetComponent<TUUIButton>();
                if (button != null && button.toggleButton)
                {
                    if (!button.selected) //need to send close pass here since button will be updated after OnClick is called
                    {
                        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(sceneName, false), true);
                        gotClosePass = true;
                    }
                }
            }

            if (!gotClosePass)
            {
                EventDispatcher.instance.DispatchEvent(
                    parent == null 
                    ? new TUUIRoot.TUUIEvent_OpenScene(sceneName, layer, hidden) 
                    : new TUUIRoot.TUUIEvent_OpenScene(sceneName, parent, hidden),
                    true);
            }
        }
    }
}
