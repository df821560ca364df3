// Stand-in for the NGUI toolkit: UIPlayTween, which plays the tweens of a tween group on a target
// (and its children) when its trigger happens or Play is called, and reports when they all end.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

/// <summary>
/// Plays every UITweener of the chosen group on the target (this object when unset) after a click
/// or a Play call, counting the started ones in mActive; when the last finishes, or none started,
/// Finished can deactivate the target and runs onFinished.
/// </summary>
public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public int tweenGroup = 0;
    public Trigger trigger = Trigger.OnClick;
    public Direction playDirection = Direction.Forward;
    public bool resetOnPlay = false;
    public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
    public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
    public bool includeChildren = false;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private int mActive;

    private void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick) Play(true);
    }

    /// <summary>Plays the group's tweens (the other way when forward is false or playDirection is Reverse).</summary>
    public void Play(bool forward)
    {
        GameObject go = tweenTarget == null ? gameObject : tweenTarget;
        if (!NGUITools.GetActive(go))
        {
            if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
            NGUITools.SetActive(go, true);
        }
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
        bool playForward = playDirection == Direction.Reverse ? !forward : forward;
        mActive = 0;
        for (int i = 0; i < tweens.Length; ++i)
        {
            UITweener tw = tweens[i];
            if (tw.tweenGroup != tweenGroup) continue;
            if (!NGUITools.GetActive(tw.gameObject))
            {
                if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) continue;
                NGUITools.SetActive(tw.gameObject, true);
            }
            ++mActive;
            if (playDirection == Direction.Toggle)
            {
                tw.Toggle();
            }
            else
            {
                if (resetOnPlay) tw.ResetToBeginning();
                tw.Play(playForward);
            }
            EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
        }
        if (mActive == 0) Finished(playForward);
    }

    private void OnTweenFinished()
    {
        UITweener tw = UITweener.current;
        if (--mActive > 0) return;
        Finished(tw == null || tw.direction == UITweener.Direction.Forward);
    }

    private void Finished(bool forward)
    {
        GameObject go = tweenTarget == null ? gameObject : tweenTarget;
        if ((disableWhenFinished == DisableCondition.DisableAfterForward && forward) ||
            (disableWhenFinished == DisableCondition.DisableAfterReverse && !forward))
            NGUITools.SetActive(go, false);
        EventDelegate.Execute(onFinished);
    }
}
