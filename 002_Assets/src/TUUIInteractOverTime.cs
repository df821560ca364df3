/*
 * Shows a progress bar for timed interactions. Start subscribes to interact start and stop events
 * on EventDispatcher, and OnDestroy removes those subscriptions. A start event takes its duration
 * from the event's context trigger when present, otherwise from the event itself, then fades the
 * bar in and fills it each Update. A stop event, or running out of time, fades it out.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class TUUIInteractOverTime : MonoBehaviour 
{
    public UISlider sliderComponent;
    public TweenAlpha tweenComponent;

    bool progressActive;

    float startTime;
    float endTime;
    float totalDuration;

    void Start()
    {
        EventDispatcher.instance.AddEventListener<InteractStartEvent>(this, StartProgress);
        EventDispatcher.instance.AddEventListener<InteractStopEvent>(this, StopProgress);
    }

    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<InteractStartEvent>(StartProgress);
        EventDispatcher.instance.RemoveEventListener<InteractStopEvent>(StopProgress);
    }

    /// <summary>
    /// Fills by elapsed fraction: with a 4 s duration and 1 s gone, 3 s remain, 3 / 4 = 0.75, and
    /// the slider shows 0.25.
    /// </summary>
    void SetSlider()
    {
        float currentContextTime = endTime - Time.time;

        // Once past the end time, the bar stops instead of updating.
        if(currentContextTime < 0.0f)
        {
            StopProgress();
            return;
        }

        float alphaValue = currentContextTime / totalDuration;
        sliderComponent.value = 1.0f - alphaValue;
    }

    void StartProgress(InteractStartEvent cmd)
    {
        progressActive = true;
        if(cmd.contextTriggerComponent != null)
        {
            totalDuration = cmd.contextTriggerComponent.GetInteractDuration();
        }
        else
        {
            totalDuration = cmd.duration;
        }
        startTime = Time.time;
        endTime = startTime + totalDuration;

        SetSlider();

        tweenComponent.Play(true);
    }

    void StopProgress(InteractStopEvent cmd)
    {
        StopProgress();
    }

    void StopProgress()
    {
        progressActive = false;
        tweenComponent.Play(false);
    }
    
    void Update()
    {
        if(progressActive == false)
        {
            return;
        }

        SetSlider();
    }
}
