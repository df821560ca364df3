/*
 * Plays alpha tweens for a slot's number and for its left and right segments, driven by public
 * flags for each part, and can restart a cooldown tween. Each frame Update turns a set charged
 * flag into a single start of the charged tween and clears the matching charging flag. It then
 * switches each charging tween on or off to match its flag. The private finished flags record that
 * a charged tween already ran, so it replays only after its charged flag goes false and then true
 * again. Start caches the cooldown tween component that ActivateCooldown restarts.
 */
using UnityEngine;

public class EquipmentSlot : MonoBehaviour
{
	public GameObject cooldownObject;
	private TUUITweenFloatParam cooldownTweenParam;

	public GameObject leftSegmentObject;
	public bool leftSegmentCharging;
	public TweenAlpha leftSegmentChargingTween;
	public bool leftSegmentCharged;
	public TweenAlpha leftSegmentChargedTween;

	public GameObject rightSegmentObject;
	public bool rightSegmentCharging;
	public TweenAlpha rightSegmentChargingTween;
	public bool rightSegmentCharged;
	public TweenAlpha rightSegmentChargedTween;

    public GameObject numObject;
    public bool numCharging;
    public TweenAlpha numChargingTween;
    public bool numCharged;
    public TweenAlpha numChargedTween;


    /// <summary>
    /// Set once the matching charged tween has been started, and cleared in any frame where its
    /// charged flag is false.
    /// </summary>
    private bool numChargedFinished = false;
    private bool leftSegmentChargedFinished = false;
    private bool rightSegmentChargedFinished = false;

	private void ActivateChargedTween(TweenAlpha thisTween, bool finished)
	{
		if (finished)
		{
			return;
		}

        thisTween.ResetToBeginning();
		thisTween.Play(true);
	}

	private void ActivateChargingTween(TweenAlpha thisTween, bool setFlag)
	{
		// Returns early when the tween's enabled state already matches, so a running charging
		// tween is not restarted every frame.
		if (thisTween.enabled == setFlag)
		{
			return;
		}

		thisTween.enabled = setFlag;
		if(setFlag)
		{
			thisTween.ResetToBeginning();
			thisTween.Play(true);
		}
		else
		{
			thisTween.ResetToBeginning();
		}
	}

	private void ActivateCooldown(int value)
	{
		cooldownTweenParam.ResetToBeginning();
		// The int value becomes the tween's duration before it plays again from the start.
		cooldownTweenParam.duration = value;
		cooldownTweenParam.Play(true);
	}

	private void Start()
	{
		cooldownTweenParam = cooldownObject.GetComponent<TUUITweenFloatParam>();
	}

	private void Update()
	{
        if (numCharged)
        {
            numCharging = false;
            ActivateChargedTween(numChargedTween, numChargedFinished);
            numChargedFinished = true;
        }
        if (leftSegmentCharged)
        {
            leftSegmentCharging = false;
            ActivateChargedTween(leftSegmentChargedTween, leftSegmentChargedFinished);
            leftSegmentChargedFinished = true;
        }
        if(rightSegmentCharged) 
        {
            rightSegmentCharging = false;
            ActivateChargedTween(rightSegmentChargedTween, rightSegmentChargedFinished);
            rightSegmentChargedFinished = true;
        }
        if (!numCharged)
        {
            numChargedFinished = false;
        }
        if (!leftSegmentCharged)
        {
            leftSegmentChargedFinished = false;
        }
        if (!rightSegmentCharged)
        {
            rightSegmentChargedFinished = false;
        }

        ActivateChargingTween(numChargingTween, numCharging);
        ActivateChargingTween(leftSegmentChargingTween, leftSegmentCharging);
        ActivateChargingTween(rightSegmentChargingTween, rightSegmentCharging);
	}
}
