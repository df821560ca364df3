// Stand-in for the NGUI toolkit: ActiveAnimation, which plays a legacy Animation and reports when it
// is done. The engine stand-in runs no animation clips, so an animation is done on the next frame:
// the eventReceiver/callWhenFinished message is sent (with ActiveAnimation.current set) and the
// object is switched off if the disable condition says so.
using AnimationOrTween;
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
    /// <summary>The animation whose onFinished is running.</summary>
    public static ActiveAnimation current;

    public GameObject eventReceiver;
    public string callWhenFinished;

    private Animation mAnim;
    private Direction mLastDirection = Direction.Toggle;
    private Direction mDisableDirection = Direction.Toggle;
    private bool mNotify;

    public static ActiveAnimation Play(Animation anim, Direction playDirection)
    {
        return Play(anim, null, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
    }

    public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection,
        EnableCondition enableBeforePlay, DisableCondition disableCondition)
    {
        if (anim == null) return null;
        if (!NGUITools.GetActive(anim.gameObject))
        {
            if (enableBeforePlay != EnableCondition.EnableThenPlay) return null;
            NGUITools.SetActive(anim.gameObject, true);
        }
        ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
        if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
        aa.mAnim = anim;
        aa.mDisableDirection = (Direction)(int)disableCondition;
        aa.eventReceiver = null;
        aa.callWhenFinished = null;
        aa.Play(clipName, playDirection);
        return aa;
    }

    private void Play(string clipName, Direction playDirection)
    {
        if (playDirection == Direction.Toggle)
            playDirection = mLastDirection != Direction.Forward ? Direction.Forward : Direction.Reverse;
        if (string.IsNullOrEmpty(clipName)) mAnim.Play();
        else mAnim.Play(clipName);
        mLastDirection = playDirection;
        mNotify = true;
        enabled = true;
    }

    private void Update()
    {
        if (!mNotify)
        {
            enabled = false;
            return;
        }
        mNotify = false;
        enabled = false;
        ActiveAnimation previous = current;
        current = this;
        try
        {
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            current = previous;
        }
        if (mDisableDirection != Direction.Toggle && mLastDirection == mDisableDirection)
            NGUITools.SetActive(gameObject, false);
    }
}
