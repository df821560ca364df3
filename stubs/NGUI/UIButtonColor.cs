// Stand-in for the NGUI toolkit: UIButtonColor (tints its target on hover and press) and UIButton
// (adds the onClick list, fired with UIButton.current set while it runs).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;

    private Color mColor = Color.white;
    private bool mStarted;

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    /// <summary>The target's colour when nothing acts on it.</summary>
    private protected Color defaultColor { get { Init(); return mColor; } }

    private protected void Init()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        if (w != null) mColor = w.color;
    }

    protected virtual void OnHover(bool isOver)
    {
        if (!isEnabled) return;
        Init();
        if (tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!isEnabled) return;
        Init();
        if (tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : mColor);
    }
}

public class UIButton : UIButtonColor
{
    /// <summary>The button whose onClick is running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>A button takes clicks while it is enabled and its collider (if it has one) is on.</summary>
    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            else enabled = value;
            Init();
            UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
            if (w != null) w.color = value ? defaultColor : disabledColor;
        }
    }

    private void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}
