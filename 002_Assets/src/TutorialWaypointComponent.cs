/*
 * Destroys its own GameObject when a child VFX control reports that its effect was killed. It
 * subscribes to whichever of the two VFX controls exist when enabled and unsubscribes when
 * disabled.
 */
using UnityEngine;

public class TutorialWaypointComponent : MonoBehaviour
{
    private VFX_AnimationEventControl	animationControl;
    private VFX_AnimatorControl			animatorControl;

    void OnEnable()
    {
        this.animationControl = this.GetComponentInChildren<VFX_AnimationEventControl>();
        if(this.animationControl)
            this.animationControl.OnEffectKilled += this.OnEffectKilled;

        this.animatorControl = this.GetComponentInChildren<VFX_AnimatorControl>();
        if (this.animatorControl)
            this.animatorControl.OnEffectKilled += this.OnEffectKilled;
    }

    /// <summary>
    /// Unsubscribing here pairs with OnEnable, so a waypoint that is enabled again is not
    /// subscribed twice.
    /// </summary>
    void OnDisable()
    {
        if (this.animationControl)
            this.animationControl.OnEffectKilled -= this.OnEffectKilled;
        if (this.animatorControl)
            this.animatorControl.OnEffectKilled -= this.OnEffectKilled;
    }

    void OnEffectKilled()
    {
        Destroy(this.gameObject);
    }
}
