// Stand-in for the NGUI toolkit: UITweener, the base of the tweens. A tween runs its factor from 0 to
// 1 (or back) over `duration` seconds after `delay`, advanced by the engine's frame loop with
// Time.deltaTime, eased by `method`, once, looping or ping-ponging. When a one-shot tween ends it
// disables itself and fires onFinished (with UITweener.current set) and the legacy
// eventReceiver/callWhenFinished message.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    /// <summary>Which way the tween plays (the files read it as UITweener.Direction).</summary>
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    /// <summary>The tween whose onFinished is running.</summary>
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public int tweenGroup = 0;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    /// <summary>Legacy completion message: callWhenFinished is sent to eventReceiver with the tween.</summary>
    public GameObject eventReceiver;
    public string callWhenFinished;

    private bool mStarted;
    private float mDelayLeft;
    private float mAmountPerDelta = 1000f;
    private float mFactor = 0f;
    private float mOverride = -1f;

    /// <summary>Factor change per second, negative when playing in reverse.</summary>
    private float amountPerDelta
    {
        get
        {
            float apd = duration > 0f ? 1f / duration : 1000f;
            if (mAmountPerDelta != apd) mAmountPerDelta = mAmountPerDelta < 0f ? -apd : apd;
            return mAmountPerDelta;
        }
    }

    /// <summary>Where the tween is, 0 (from) .. 1 (to).</summary>
    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    public Direction direction
    {
        get { return amountPerDelta < 0f ? Direction.Reverse : Direction.Forward; }
    }

    /// <summary>When 0 or more, the tween holds at this factor instead of running with time.</summary>
    public float overrideValue
    {
        get { return mOverride; }
        set
        {
            mOverride = value;
            if (value >= 0f) Sample(value, false);
        }
    }

    private void Start()
    {
        Sample(mFactor, false);
    }

    private void OnDisable()
    {
        mStarted = false;
    }

    private void Update()
    {
        if (mOverride >= 0f)
        {
            Sample(mOverride, false);
            return;
        }
        Advance(Time.deltaTime);
    }

    private void Advance(float delta)
    {
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f) return;
            delta = -mDelayLeft;
            mDelayLeft = 0f;
        }

        float apd = amountPerDelta;
        if (duration <= 0f) mFactor = apd < 0f ? -1f : 2f;
        else mFactor += apd * delta;

        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
            else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            Finish();
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    private void Finish()
    {
        UITweener previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onFinished);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            current = previous;
        }
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public void AddOnFinished(EventDelegate del)
    {
        EventDelegate.Add(onFinished, del);
    }

    /// <summary>Applies the tween at the factor, eased by the method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        const float pi2 = Mathf.PI * 2f;
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
                break;
            case Method.EaseOut:
                val = Mathf.Sin(0.5f * Mathf.PI * val);
                break;
            case Method.EaseInOut:
                val = val - Mathf.Sin(val * pi2) / pi2;
                break;
            case Method.BounceIn:
                val = Bounce(val);
                break;
            case Method.BounceOut:
                val = 1f - Bounce(1f - val);
                break;
        }
        OnUpdate(val, isFinished);
    }

    private static float Bounce(float val)
    {
        if (val < 0.363636f) return 7.5685f * val * val;
        if (val < 0.727272f) { val -= 0.545454f; return 7.5625f * val * val + 0.75f; }
        if (val < 0.90909f) { val -= 0.818181f; return 7.5625f * val * val + 0.9375f; }
        val -= 0.9545454f;
        return 7.5625f * val * val + 0.984375f;
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    /// <summary>Plays from where the tween is, forward or in reverse.</summary>
    public void Play(bool forward)
    {
        mAmountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        enabled = true;
        if (duration <= 0f) Advance(0f);
    }

    /// <summary>Plays the other way from where the tween is.</summary>
    internal void Toggle()
    {
        mAmountPerDelta = mFactor > 0f ? -amountPerDelta : Mathf.Abs(amountPerDelta);
        enabled = true;
    }

    /// <summary>Back to the start of the way it plays (from when forward, to when in reverse); the delay applies again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    /// <summary>The older name of ResetToBeginning.</summary>
    public void Reset()
    {
        ResetToBeginning();
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>For the Begin methods: a tween of no duration is at its end at once.</summary>
    private protected void SnapIfInstant()
    {
        if (duration > 0f) return;
        Sample(1f, true);
        enabled = false;
    }

    /// <summary>The T on go (of tween group 0 when there are several), added if missing, set to play once
    /// forward from the start over duration, with no completion callbacks.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp != null && comp.tweenGroup != 0)
        {
            comp = null;
            T[] comps = go.GetComponents<T>();
            for (int i = 0; i < comps.Length; ++i)
            {
                if (comps[i] != null && comps[i].tweenGroup == 0)
                {
                    comp = comps[i];
                    break;
                }
            }
        }
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.onFinished.Clear();
        comp.enabled = true;
        return comp;
    }
}
