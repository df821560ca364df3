using System;
using Logging;
using UnityEngine;

/// <summary>
/// This class provides functions for manual manipulation of an underlying animation component. 
/// Used to play animation for crowd members, and can be used to implement other custom components,
/// where a simple animatoon system is needed instead of Mecanim.
/// </summary>
public class BasicAnimator : MonoBehaviour
{
    /// <summary>
    /// Maps an id from WelreLia.Animation to a clip; the guid must match the cast enum value.
    /// </summary>
    [Serializable]
    public class AnimData
    {
        [Tui]
        public int guid;
        public AnimationClip clip;
    }
    public AnimData[] animations;

    [Tui]
    public int defaultAnimation;
    public bool autoPlayDefaultAnim = true;


    Animation animationComponent;
    bool isInitialised = false;

    void Start()
    {
        Initialise();
    }


    void Update()
    {
        //play the default animation if not playing an animation already.
        if (autoPlayDefaultAnim && !animationComponent.isPlaying)
        {
            // Restarts the default clip each time playback stops, so with autoPlayDefaultAnim it
            // loops even if its wrap mode is Once.
            ForceAnimation((WelreLia.Animation)defaultAnimation);
        }
    }

    public void Initialise()
    {
        // Guarded so callers may call Initialise before Start without adding clips twice.
        if (!isInitialised)
        {
            isInitialised = true;
            animationComponent = gameObject.GetComponentInChildren<Animation>(true);
            foreach (AnimData data in animations)
            {
                // Clips are registered under their own names, so two entries whose clips share a
                // name collide in the Animation component.
                animationComponent.AddClip(data.clip, data.clip.name);
            }
        }
    }

    public void PlayAnimation(WelreLia.Animation animation, float blendTime = 0f)
    {
        ForceAnimation(animation, blendTime);
    }

    public void ForceAnimation(WelreLia.Animation animation, float blendTime = 0f)
    {
        int index = GetClipIndex(animation);

        // GetClipIndex returns animations.Length when no id matches, so unknown animations are
        // silently ignored.
        if (index < animations.Length)
        {
            Logger.Info(GameLog.CHARACTER, "PlayAnimation " + animations[index].clip.name);
            if (animationComponent.GetClip(animations[index].clip.name) == null)
            {
                Logger.Error(GameLog.CHARACTER, "BasicAnimator: Couldn't find animation " + animations[index].clip.name, gameObject);
                return;
            }

            // Both branches rewind first, so replaying the clip that is already playing restarts
            // it from the beginning.
            if (blendTime == 0f)
            {
                animationComponent.Rewind(animations[index].clip.name);
                animationComponent.Play(animations[index].clip.name);
            }
            else
            {
                animationComponent.Rewind(animations[index].clip.name);
                animationComponent.CrossFade(animations[index].clip.name, blendTime);
            }
        }
    }

    /// <summary>
    //sample the animation at its current time (Force it to update, even if not playing)
    /// </summary>
    public void ForceSample()
    {
        animationComponent.Sample();
    }

    public bool IsPlaying(WelreLia.Animation animation)
    {
        int index =  GetClipIndex(animation);
        if (index == animations.Length)
        {
            return false;
        }

        // Treats a clip as finished at 99 percent of its length; a looping clip whose
        // normalizedTime runs past 1 reads as not playing.
        return animationComponent[animations[index].clip.name].normalizedTime < 0.99f;
    }

    public WrapMode GetAnimWrapMode(WelreLia.Animation animation)
    {
        int index =  GetClipIndex(animation);
        if (index == animations.Length)
        {
            return WrapMode.Default;
        }

        return animations[index].clip.wrapMode;
    }

    /// <summary>
    /// Set the animation time of all anims in the animation to this exact value.
    /// </summary>
    public void SetTime(float time)
    {
        // Applies to every state in the component, not only the clip that is playing.
        foreach (AnimationState state in animationComponent)
        {
            state.time = time;
        }
    }

    /// <summary>
    /// Set the point in the animation by specifying a normalised value (i.e 0.0f to 1.0f)
    /// </summary>
    public void SetNormalisedTime(float time)
    {
        foreach (AnimationState state in animationComponent)
        {
            state.normalizedTime = time;
        }
    }

    /// <summary>
    /// Set the playback speed (1 for regular, >1 for faster, or a negative value to reverse the animation.)
    /// </summary>
    public void SetSpeed(float speed)
    {
        foreach (AnimationState state in animationComponent)
        {
            state.speed = speed;
        }
    }

    public float GetLength(WelreLia.Animation animation)
    {
        int index = GetClipIndex(animation);
        if (index < animations.Length)
        {
            return animations[index].clip.length;
        }

        return 0f;
    }

    //get the index of the animation in the animations array
    int GetClipIndex(WelreLia.Animation animation)
    {
        // With duplicate guids the last matching entry wins, because the loop keeps searching
        // after a match.
        int _Index = animations.Length;
        for (var i = 0; i < animations.Length; i++)
        {
            if ((int)animation == animations[i].guid)
            {
                _Index = i;
            }
        }

        return _Index;
    }
}
