/*
 * Plays an AnimationTimeline on the Animation found among this object's children in Start, so Play
 * must not be called before Start has run. Play cancels anything still running and rejects a
 * timeline with no keys. It then initialises the timeline and starts coroutines that share one
 * Animation: the first steps through the keys by the gaps between them, the second posts the
 * speech audio now or after AudioStartTime, and the third ends the timeline. The end coroutine
 * calls the caller's callback c seconds before Duration and stops every animation at Duration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logging;

public class AnimationTimelineComponent : MonoBehaviour
{
    private void Start() 
    {
        this.animationComponent = GetComponentInChildren<Animation>();
    }

    public void Play(AnimationTimeline a, Action b = null, float c = 0)
    {
        // This also cancels a previous timeline's end coroutine, so that timeline's callback never
        // fires once it is replaced.
        StopAllCoroutines();
        this.animationComponent.Stop();
        if (a.m_keys.Length == 0)
        {
            Logger.Error<GameLog>(GameLog.ANIMATION_EVENTS, new object[]
            {
                "animation timeline has no keys"
            });
            return;
        }
        // Must run before the coroutines start, because it assigns the key names and clips they
        // look up and sets Duration for the end timer.
        a.Initialise(this.animationComponent);
        base.StartCoroutine(this.PlayAnimations_Coroutine(a));
        // An AudioStartTime of zero or less posts the audio event immediately.
        if (a.AudioStartTime > 0f)
        {
            base.StartCoroutine(this.PlaySpeech_Coroutine(a));
        }
        else
        {
            AudioManager.PostEvent(a.GetAudioEvent(), base.gameObject, null);
        }
        base.StartCoroutine(this.EndTimeline_Coroutine(a, b, c));
    }

    private IEnumerator PlaySpeech_Coroutine(AnimationTimeline timeline)
    {
        yield return new WaitForSeconds(timeline.AudioStartTime);
        AudioManager.PostEvent(timeline.GetAudioEvent(), base.gameObject, null);
        yield break;
    }

    private IEnumerator PlayAnimations_Coroutine(AnimationTimeline timeline)
    {
        // The first key starts at once whatever its TimeIndex is, and each later key waits only
        // for the gap after the previous key. Example: keys at 1 s and 3 s start at 0 s and 2 s
        // after Play.
        for (int affectedKeyframeIDx = 0; affectedKeyframeIDx < timeline.Length; affectedKeyframeIDx++)
        {
            AnimationTimeline.Keyframe keyframe = timeline[affectedKeyframeIDx];
            // A disabled key is not played, but the wait after it still applies, so later keys
            // keep their timing.
            if (keyframe.Enabled)
            {
                AnimationState animState = this.animationComponent[keyframe.GetName()];
                if (animState == null)
                {
                    Logger.ErrorFormat<GameLog>(GameLog.ANIMATION_EVENTS, "Animation component on {0} does not have an animation clip named {1}", new object[]
                    {
                        this.animationComponent.gameObject, 
                        keyframe.GetName(), 
                        this
                    });
                }
                else
                {
                    string[] targetJoints = keyframe.TargetJoints;
                    for (int idx = 0; idx < targetJoints.Length; idx++)
                    {
                        string childName = targetJoints[idx];
                        GameObject g = GameObjectExtensions.FindChildGameObjectByName(this.animationComponent.gameObject, childName, true);
                        if (g)
                        {
                            // Passing true makes the mix recursive, so this state drives the named
                            // joint and every joint below it.
                            animState.AddMixingTransform(g.transform, true);
                        }
                        else
                        {
                            Logger.ErrorFormat<GameLog>(GameLog.ANIMATION_EVENTS, "Failed to find game object named {0} below {1}", new object[]
                            {
                                childName, 
                                this.animationComponent.gameObject
                            });
                        }
                    }
                    animState.speed = keyframe.Speed;
                    // Keys on any layer other than the base layer are blended additively on top of
                    // the base animation.
                    if (keyframe.Layer != timeline.BaseLayer)
                    {
                        animState.blendMode = AnimationBlendMode.Additive;
                    }
                    this.animationComponent.Blend(keyframe.GetName(), keyframe.Weight, BLEND_TIME);
                    // Clips that play once are stopped explicitly after the key's Duration. Other
                    // wrap modes keep running until the end coroutine stops them.
                    if (animState.wrapMode == WrapMode.Once)
                    {
                        base.StartCoroutine(this.StopAnimation_Coroutine(keyframe.GetName(), keyframe.Duration));
                    }
                }
            }
            // The first condition skips the last key, which has no next key. A zero gap means keys
            // sharing a time start in the same frame.
            if (affectedKeyframeIDx < (timeline.Length - 1) && timeline.TimeToNextKeyframe(affectedKeyframeIDx) > 0f)
            {
                yield return new WaitForSeconds(timeline.TimeToNextKeyframe(affectedKeyframeIDx));
            }
        }
        yield break;
    }

    private IEnumerator StopAnimation_Coroutine(string animationName, float duration)
    {
        yield return new WaitForSeconds(duration);
        this.animationComponent.Stop(animationName);
        yield break;
    }

    private IEnumerator EndTimeline_Coroutine(AnimationTimeline timeline, Action callback, float callbackOffset)
    {
        // Example: Duration 5 with offset 1 calls the callback at 4 s and stops the animations at
        // 5 s.
        yield return new WaitForSeconds(timeline.Duration - callbackOffset);
        if (callback != null)
        {
            callback();
        }
        if (callbackOffset > 0f)
        {
            yield return new WaitForSeconds(callbackOffset);
        }
        this.animationComponent.Stop();
        yield break;
    }

    private Animation animationComponent;

    private const float BLEND_TIME = 0.2f;
}
