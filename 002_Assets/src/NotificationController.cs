/*
 * Plays a notification in or out from two trigger flags. Setting activateIn or activateOut makes
 * the next Update play the six border, underlay and label tweens forward or in reverse, and each
 * method clears its own flag so the tweens start once per trigger. The label is also kept equal to
 * notificationText every frame.
 */
using UnityEngine;

public class NotificationController : MonoBehaviour {

    public TweenPosition borderBottomTweenPosIn;
    public TweenAlpha borderBottomTweenAlphaIn;
    public TweenPosition borderTopTweenPosIn;
    public TweenAlpha borderTopTweenAlphaIn;
    public TweenAlpha underlayTweenAlphaIn;
    public TweenAlpha labelTweenAlphaIn;

    public bool activateIn;
    public bool activateOut;

    public UILabel notificationLabel;
    public string notificationText;

    void ActivateNotification()
    {
        activateIn = false;

        borderBottomTweenPosIn.Play(true);
        borderBottomTweenAlphaIn.Play(true);
        borderTopTweenPosIn.Play(true);
        borderTopTweenAlphaIn.Play(true);
        underlayTweenAlphaIn.Play(true);
        labelTweenAlphaIn.Play(true);
    }

    void DeactivateNotification()
    {
        activateOut = false;

        borderBottomTweenPosIn.Play(false);
        borderBottomTweenAlphaIn.Play(false);
        borderTopTweenPosIn.Play(false);
        borderTopTweenAlphaIn.Play(false);
        underlayTweenAlphaIn.Play(false);
        labelTweenAlphaIn.Play(false);
    }
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
    void Update () {
        if (activateIn)
        {
            ActivateNotification();
        }

        // If both flags are set in the same frame, the reverse plays are issued after the forward
        // ones.
        if (activateOut)
        {
            DeactivateNotification();
        }

        if (notificationLabel.text != notificationText)
        {
            notificationLabel.text = notificationText;
        }

	}
} // End of Script
