using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A tutorial mentor's hologram: shows the animation timeline of a message, then calls back once
/// the timeline's duration has passed.
/// </summary>
public class MentorHologram : MonoBehaviour
{
    public enum Actor
    {
        NONE,
        MENTOR,
    }

    /// <summary>One thing a mentor says: who says it and the animation played for it.</summary>
    [Serializable]
    public class Message
    {
        public Actor m_actor;
        public AnimationTimeline m_animationTimeline;
    }

    public Actor m_actor;

    public AnimationTimeline CurrentTimeline { get; private set; }

    public void ShowAnimation(AnimationTimeline timeline, Action onFinished)
    {
        CurrentTimeline = timeline;
        gameObject.SetActive(true);
        StartCoroutine(Finish(timeline != null ? timeline.Duration : 0f, onFinished));
    }

    private IEnumerator Finish(float duration, Action onFinished)
    {
        yield return new WaitForSeconds(duration);
        CurrentTimeline = null;
        if (onFinished != null)
        {
            onFinished();
        }
    }
}
