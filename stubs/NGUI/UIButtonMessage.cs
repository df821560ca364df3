// Stand-in for the NGUI toolkit: UIButtonMessage, which sends a named message to a target when the
// chosen pointer event reaches it.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren = false;

    private void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
    }

    private void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
    }

    private void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick) Send();
    }

    private void OnDoubleClick()
    {
        if (enabled && trigger == Trigger.OnDoubleClick) Send();
    }

    /// <summary>Sends functionName (with this object) to the target, or to it and all its children.</summary>
    protected virtual void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        if (target == null) target = gameObject;
        if (includeChildren)
        {
            Transform[] transforms = target.GetComponentsInChildren<Transform>();
            for (int i = 0; i < transforms.Length; ++i)
                transforms[i].gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
