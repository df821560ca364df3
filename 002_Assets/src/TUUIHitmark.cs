using UnityEngine;

public class TUUIHitmark : MonoBehaviour
{
    // Fields
    public UIWidget widgetComponent;
    public TweenAlpha tweenOut;
    public int currentStage;
    public UILabel hitLabel;
    public UILabel effectLabel;
    public GameObject octagonSprite;
    public UISprite damageTypeSprite;
    public float removalTime;
    public TUUIHitmarkEmitter hitmarkEmitter;

    public bool removingSelf = false;
    public bool isSuboptimal = false;

    // Methods
    public void DestroyHitmark()
    {
        // Destroy is deferred to the end of the frame, so removing from the list afterwards still
        // works.
        UnityEngine.Object.Destroy(gameObject);
        // Clean up the reference to this destroyed instance
        hitmarkEmitter.hitmarksAdded.Remove(this);
    }

    private void Update()
    {
        // The hitmark stays fully visible until removalTime.
        if (Time.time < removalTime)
        {
            return;
        }

        // Initiate the tween out animation
        if (tweenOut)
        {
            // To prevent the parent widget from overlapping it again immediately after, which would cause an infinite resetting
            // cycle where it is never removed from hitmarksAdded as it's being added/removed repeatedly with CheckIfOverlapping()
            removingSelf = true;
            // Fades from the current alpha, so a partly faded mark does not jump.
            tweenOut.from = widgetComponent.alpha;
            tweenOut.to = 0f;
            tweenOut.eventReceiver = gameObject;
            // Called by name on this object when the tween ends.
            tweenOut.callWhenFinished = "DestroyHitmark";
            tweenOut.Play(true);
        }
    }
}
