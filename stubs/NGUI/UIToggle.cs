// Stand-in for the NGUI toolkit: UIToggle, a checkbox or (with a group) a radio button. Its value is
// kept, switching one on in a group switches the others off, and every change fires onChange with
// UIToggle.current set while it runs.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    /// <summary>Every enabled toggle.</summary>
    public static BetterList<UIToggle> list = new BetterList<UIToggle>();

    /// <summary>The toggle whose change is being reported.</summary>
    public static UIToggle current;

    /// <summary>Toggles of the same non-zero group are radio buttons.</summary>
    public int group = 0;
    public UIWidget activeSprite;
    public Animation activeAnimation;
    public bool startsActive = false;
    public bool instantTween = false;
    public bool optionCanBeNone = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>Also told of each change: functionName is sent to eventReceiver with the new value.</summary>
    public GameObject eventReceiver;
    public string functionName = "OnActivate";

    protected bool mIsActive = true;
    protected bool mStarted = false;

    /// <summary>The active toggle of the group, or null.</summary>
    public static UIToggle GetActiveToggle(int group)
    {
        for (int i = 0; i < list.size; ++i)
        {
            UIToggle toggle = list[i];
            if (toggle != null && toggle.group == group && toggle.mIsActive) return toggle;
        }
        return null;
    }

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone || !mStarted) Set(value);
        }
    }

    private void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    private void Start()
    {
        if (mStarted) return;
        // The toggle starts in the other state so that Set reports the starting one.
        mIsActive = !startsActive;
        mStarted = true;
        bool instant = instantTween;
        instantTween = true;
        Set(startsActive);
        instantTween = instant;
    }

    private void OnClick()
    {
        if (enabled) value = !value;
    }

    public virtual void Set(bool state)
    {
        if (!mStarted)
        {
            mIsActive = state;
            startsActive = state;
            if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
            return;
        }
        if (mIsActive == state) return;

        if (group != 0 && state)
        {
            for (int i = 0, imax = list.size; i < imax; )
            {
                UIToggle toggle = list[i];
                if (toggle != this && toggle.group == group) toggle.Set(false);
                if (list.size != imax)
                {
                    imax = list.size;
                    i = 0;
                }
                else ++i;
            }
        }

        mIsActive = state;
        if (activeSprite != null)
        {
            if (instantTween) activeSprite.alpha = mIsActive ? 1f : 0f;
            else TweenAlpha.Begin(activeSprite.gameObject, 0.15f, mIsActive ? 1f : 0f);
        }

        UIToggle previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mIsActive, SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            current = previous;
        }

        if (activeAnimation != null)
            ActiveAnimation.Play(activeAnimation, state ? Direction.Forward : Direction.Reverse);
    }
}
