/*
 * Base for toast pop-ups, handling their lifetime while subclasses supply the content. Init clears
 * old timers, starts the optional timeout timer and calls the subclass OnInit; Show plays the
 * intro tweens and starts the optional display timer, which calls Hide when it ends. Hide plays
 * the same tweens in reverse and destroys the object when the longest one finishes. Every
 * destruction path runs OnDestroy, which removes the timers, raises OnHide for the owner and then
 * calls InternalDestroy.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public abstract class TUUIToastPopUpBase : MonoBehaviour
{
    /// <summary>
    /// Seconds before the toast is destroyed outright; 0 or less means no timeout.
    /// </summary>
    public int timeOut;
    /// <summary>
    /// Seconds the toast stays up after Show before hiding itself; 0 or less keeps it until hidden
    /// some other way.
    /// </summary>
    public int timeToShow;
    public Action OnHide;
    public Action OnTimeOut;
    private Timer shownTimer;
    private Timer timeOutTimer;

    public abstract void OnInit(TUEventToastPopUp p0);
    
    public void Init(TUEventToastPopUp theEvent)
    {
        if (this.shownTimer != null)
        {
            Destroy(this.shownTimer);
        }
        if (this.timeOut > 0)
        {
            if (this.timeOutTimer != null)
            {
                Destroy(this.timeOutTimer);
            }
            // The timeout starts from Init, not from Show.
            this.timeOutTimer = Timer.NewTimer((float)this.timeOut, new Action(this.TimeoutTimerFinished));
        }
        this.OnInit(theEvent);
    }

    private void TimeoutTimerFinished()
    {
        // The subclass gets to act on the timeout before the object is destroyed.
        this.OnTimeout();
        Destroy(base.gameObject);
    }

    protected virtual void ShownTimerFinished()
    {
        this.Hide();
    }

    private void HideTweenFinished()
    {
        Destroy(base.gameObject);
    }

    public virtual void InternalDestroy()
    {
    }

    public virtual void OnTimeout()
    {
    }

    public virtual void Show()
    {
        UITweener[] tweens = base.GetComponentsInChildren<UITweener>();
        // Only tweens in group 1 are treated as the show and hide animation.
        IEnumerable<UITweener> onTweens = tweens.Where((UITweener a) => a.tweenGroup == 1);
        CollectionUtil.ForEach(onTweens, a => a.PlayForward());
        if (this.timeToShow > 0)
        {
            shownTimer = Timer.NewTimer((float)timeToShow, new Action(this.ShownTimerFinished));
        }
    }

    public virtual void Hide()
    {
        UITweener[] tweens = base.GetComponentsInChildren<UITweener>();
        IEnumerable<UITweener> onTweens = tweens.Where((UITweener a) => a.tweenGroup == 1);
        // With no group 1 tweens there is nothing to wait for, so the toast is destroyed at once.
        if (onTweens.Count() == 0)
        {
            Destroy(base.gameObject);
            return;
        }
        float longestTweenTime = onTweens.Max((UITweener a) => a.duration);
        // The destroy callback goes on a tween with the greatest duration, so no reversing tween
        // is cut short.
        UITweener longestTween = onTweens.Where((UITweener e) => e.duration == longestTweenTime).FirstOrDefault();
        longestTween.AddOnFinished(new EventDelegate.Callback(this.HideTweenFinished));
        CollectionUtil.ForEach(onTweens, a =>
        {
            // Tweens that are enabled are reset before all are played in reverse.
            if (a.enabled != false)
            {
                a.ResetToBeginning();
             }
             a.PlayReverse();
         });
    }

    public abstract void ContentRefresh(TUEventToastPopUp p0);

    private void OnDestroy()
    {
        if (this.timeOutTimer != null)
        {
            Destroy(this.timeOutTimer.gameObject);
        }
        if (this.shownTimer != null)
        {
            Destroy(this.shownTimer.gameObject);
        }
        // OnHide is raised on every destruction, whether from the hide tween, the timeout or
        // anything else.
        if (this.OnHide != null)
        {
            this.OnHide();
        }
        this.InternalDestroy();
    }
}
