using UnityEngine;
internal class ShieldAnimator : MonoBehaviour
{
    /*This class does the controlling of the actual animation, and target activation
     * by finding the attached child animation which must be tagged as Shield. This
     * will not be attached to the actual sheild or the robot.
     */
    public string animatorTag = string.Empty;

    private Animation shieldAnimation;
    private GameObject shieldObject;
    private bool state;
    private enum AudioEvent
    {
        Activate,
        Deactivate,
        Impact,
    }

    public void SetState(bool value)
    {
        state = value;
        // Activation rewinds every state to the start and plays forward at normal speed.
        if (value)
        {
            if (shieldAnimation)
            {
                foreach (AnimationState animState in shieldAnimation)
                {
                    animState.normalizedTime = 0;
                }
            }
            Activate(true);
            SetSpeed(1);
            // Requires the shield object to have an Animation component; otherwise this throws,
            // unlike the guarded calls above.
            shieldAnimation.Play();
            PlayAudio(AudioEvent.Activate);
        }
        else
        {
            foreach (AnimationState animState in shieldAnimation)
            {
                // Deactivating plays the same clip backwards; the object is hidden later by Update
                // once the clip is back at time zero.
                animState.speed = -1;
            }
            shieldAnimation.Play();
            PlayAudio(AudioEvent.Deactivate);
        }
    }

    public void Start()
    {
        shieldObject = FindShieldObject();
        shieldAnimation = shieldObject.GetComponent<Animation>();
        //Default shield length
        if (duration > 0)
        {
            SetState(true);
        }
    }

    public void Update()
    {
        // Hides the shield only after the reverse playback has reached the start.
        if (!state && IsAtStart()) Activate(false);
        if (duration > 0)
        {
            duration -= Time.deltaTime;
            // Clamped to zero so the timer stops and the deactivation runs exactly once.
            if (duration <= 0)
            {
                duration = 0;
                SetState(false);
            }
        }
    }

    private void Activate(bool value)
    {
        if (shieldObject)
        {
            shieldObject.SetActive(value);
        }
    }

    private GameObject FindShieldObject()
    {
        if (shieldObject == null)
        {
            string tag = "Shield";
            if (animatorTag != string.Empty)
            {
                tag = animatorTag;
            }
            // Searches the siblings and their children by way of the parent, so this component
            // must not sit on the root.
            shieldObject = gameObject.transform.parent.gameObject.FindChildGameObjectByTag(tag);
            // A reparent requested before the object was found is applied here.
            if (m_ParentTransform)
            {
                shieldObject.transform.parent = m_ParentTransform;
            }
        }
        return shieldObject;
    }

    private void SetSpeed(float speed)
    {
        if (shieldAnimation)
        {
            foreach (AnimationState state in shieldAnimation)
            {
                state.speed = speed;
            }
        }
    }

    private bool IsAtStart()
    {
        bool result = false;
        if (shieldAnimation)
        {
            foreach (AnimationState state in shieldAnimation)
            {
                // True if any state is exactly at zero.
                if (state.normalizedTime == 0) result = true;
            }
        }
        return result;
    }
    public void OnImpact()
    {
        PlayAudio(AudioEvent.Impact);
    }

    public void Stop()
    {
        state = false;
        shieldAnimation.Stop();
        Activate(false);
    }

    private void PlayAudio(AudioEvent audioEvent)
    {
        // Any faction other than AUTOBOT, including unknown, uses the Decepticon sounds.
        string faction = FactionProvider.GetFaction(gameObject) == Faction.AUTOBOT ? "Autobot" : "Decepticon";
        switch (audioEvent)
        {
            case AudioEvent.Activate:
            {
                AudioManager.PostEvent("Equipment/EnergonShield_" + faction + "_Activate", gameObject);
                AudioManager.PostEvent("Equipment/EnergonShield_" + faction + "_Loop", gameObject);
            }
            break;
            case AudioEvent.Deactivate:
            {
                // The loop started on activation must be stopped by name here, or it keeps playing
                // after the shield is gone.
                AudioManager.PostEvent("Equipment/EnergonShield_" + faction + "_Loop", Fabric.ActionType.StopSound, gameObject);
                AudioManager.PostEvent("Equipment/EnergonShield_" + faction + "_Deactivate", gameObject);
            }
            break;
            case AudioEvent.Impact:
            {
                // Impacts are silent while the shield is off or reversing.
                if (state)
                {
                    AudioManager.PostEvent("Equipment/EnergonShield_" + faction + "_Impact", gameObject);
                }
            }
            break;
        }
    }

    /*
     *   The original shield object is a child of the player window.  This makes it appear in front of the character
     *   The reparent function passes in the transform of the character and assigns it as the new parent.
     *   If m_ParentTransform is set, that implies the shieldObject has not be found yet, so set objects parent
     */
    
    public void ReparentShieldObject(Transform target)
    {
        if (shieldObject)
        {
            shieldObject.transform.parent = target;
        }
        else
        {
            m_ParentTransform = target;
        }
    }
    Transform m_ParentTransform;
    public float duration;
}
