// Stand-in for the NGUI toolkit: UIButtonScale (scales its target on hover and press) and
// UIButtonOffset (moves it), both through tweens.
using UnityEngine;

/// <summary>
/// Unlike NGUI's UIButtonScale, this stub has no OnDisable or OnSelect, so disabling leaves the
/// target where its last tween takes it, and keyboard or controller selection never highlights it.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    public float duration = 0.2f;

    protected Vector3 mScale;
    private bool mStarted;
    protected bool mHighlighted;

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = transform;
        mScale = tweenTarget.localScale;
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!enabled) return;
        Init();
        TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) :
            (mHighlighted ? Vector3.Scale(mScale, hover) : mScale));
    }

    protected virtual void OnHover(bool isOver)
    {
        if (!enabled) return;
        Init();
        TweenScale.Begin(tweenTarget.gameObject, duration, isOver ? Vector3.Scale(mScale, hover) : mScale);
        mHighlighted = isOver;
    }
}

/// <summary>
/// Like UIButtonScale here, this stub has no OnDisable or OnSelect, unlike NGUI's UIButtonOffset.
/// </summary>
public class UIButtonOffset : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = Vector3.zero;
    public Vector3 pressed = new Vector3(2f, -2f, 0f);
    public float duration = 0.2f;

    private Vector3 mPos;
    private bool mStarted;
    private bool mHighlighted;

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = transform;
        mPos = tweenTarget.localPosition;
    }

    private void OnPress(bool isPressed)
    {
        if (!enabled) return;
        Init();
        TweenPosition.Begin(tweenTarget.gameObject, duration, isPressed ? mPos + pressed : (mHighlighted ? mPos + hover : mPos));
    }

    private void OnHover(bool isOver)
    {
        if (!enabled) return;
        Init();
        TweenPosition.Begin(tweenTarget.gameObject, duration, isOver ? mPos + hover : mPos);
        mHighlighted = isOver;
    }
}
