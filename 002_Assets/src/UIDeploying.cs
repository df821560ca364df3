/*
 * Shows a full-screen black overlay and a loading wheel in response to two events from the shared
 * EventDispatcher. Fade events switch the overlay on or off and animate its widget alpha through
 * coroutines. Loading-wheel events toggle the wheel and set its status labels. Listeners are added
 * in Start and removed in OnDisable, and OnEnable re-adds them only after such a removal. Any new
 * fade event cancels a fade that is still running before it starts its own.
 */
using Assets.Scripts.Game.Events.Systems;
using Assets.Scripts.Game.Events.Notifications;
using Jboy;
using System.Collections;
using UnityEngine;

public class UIDeploying : MonoBehaviour
{
    public GameObject loadingWheelObject;

    public GameObject fadeToBlackObject;

    public UILabel loadingLabel;

    public UILabel loadingProgressLabel;

    /// <summary>
    /// OnDisable sets this so that OnEnable knows to register again. It is false on the first
    /// enable, where Unity runs OnEnable before Start, so Start alone registers and no listener is
    /// added twice.
    /// </summary>
    private bool listenersRemoved;

    private void OnEnable()
    {
        if (this.listenersRemoved)
        {
            this.listenersRemoved = false;
            this.Start();
        }
    }

    private void Start()
    {
        EventDispatcher.instance.AddEventListener<UIFadeEvent>(this, new EventDispatcher.EventDelegate<UIFadeEvent>(this.OnFadeEvent));
        EventDispatcher eventManager = EventDispatcher.instance;
        eventManager.AddEventListener<UIShowLoadingWheelEvent>(this, new EventDispatcher.EventDelegate<UIShowLoadingWheelEvent>(this.OnLoadingWheelEvent));
    }

    private void OnDisable()
    {
        EventDispatcher.instance.RemoveEventListener<UIFadeEvent>(new EventDispatcher.EventDelegate<UIFadeEvent>(this.OnFadeEvent));
        EventDispatcher eventManager = EventDispatcher.instance;
        eventManager.RemoveEventListener<UIShowLoadingWheelEvent>(new EventDispatcher.EventDelegate<UIShowLoadingWheelEvent>(this.OnLoadingWheelEvent));
        this.listenersRemoved = true;
    }

    private void OnFadeEvent(UIFadeEvent fadeEvent)
    {
        // Stops any fade coroutine already running, so two fades never push the same alpha in
        // opposite directions.
        base.StopAllCoroutines();
        if (fadeEvent.toBlack)
        {
            this.fadeToBlackObject.SetActive(true);
            // The deploying wheel is shown only together with a fade to black, and its progress
            // number is hidden because no percentage applies.
            if (fadeEvent.showDeployingWheel)
            {
                this.loadingWheelObject.SetActive(true);
                this.loadingLabel.text = "DEPLOYING";
                this.loadingProgressLabel.enabled = false;
            }
            // With a duration of zero or less no coroutine starts, so the overlay is switched on
            // at full alpha at once.
            if (fadeEvent.duration > 0f)
            {
                base.StartCoroutine(this.FadeToBlack(fadeEvent.duration));
            }
            else
            {
                GameObjectExtensions.GetComponentInParents<UIWidget>(this.fadeToBlackObject, true).alpha = 1f;
            }
        }
        else
        {
            if (fadeEvent.duration > 0f)
            {
                base.StartCoroutine(this.FadeFromBlack(fadeEvent.duration));
            }
            else
            {
                this.fadeToBlackObject.SetActive(false);
            }
            // The wheel is hidden at once, even while a timed fade from black is still running.
            this.loadingWheelObject.SetActive(false);
        }
    }

    private IEnumerator FadeToBlack(float duration)
    {
        UIWidget widget = GameObjectExtensions.GetComponentInParents<UIWidget>(this.fadeToBlackObject, true);
        widget.alpha = 0f;
        while (widget.alpha < 1f)
        {
            // Alpha grows by 1/duration per second of frame time. For example, a duration of 0.5
            // at 60 fps adds about 0.033 per frame and reaches 1 after about 30 frames, where the
            // loop ends.
            widget.alpha += 1f / duration * Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator FadeFromBlack(float duration)
    {
        UIWidget widget = GameObjectExtensions.GetComponentInParents<UIWidget>(this.fadeToBlackObject, true);
        widget.alpha = 1f;
        while (widget.alpha > 0f)
        {
            // Mirrors FadeToBlack, but the overlay object stays active when alpha reaches 0; only
            // its widget becomes transparent.
            widget.alpha -= 1f / duration * Time.deltaTime;
            yield return null;
        }
    }

    private void OnLoadingWheelEvent(UIShowLoadingWheelEvent loadingWheelEvent)
    {
        if (!this.loadingWheelObject)
        {
            Debug.LogError("loadingWheelObject is null, cannot set to be active");
        }
        else
        {
            this.loadingWheelObject.SetActive(loadingWheelEvent.isShowing);
            // A percentage of -1 switches the label to "SYNCING" and shows no number.
            if (loadingWheelEvent.percentage == -1)
            {
                this.loadingLabel.text = "SYNCING";
                this.loadingProgressLabel.enabled = false;
            }
            else
            {
                this.loadingLabel.text = "LOADING";
                this.loadingProgressLabel.text = loadingWheelEvent.percentage + "%";
                // A percentage of 0 writes "0%" but keeps the number hidden. A percentage of 45
                // shows "LOADING" with "45%".
                this.loadingProgressLabel.enabled = (loadingWheelEvent.percentage != 0);
            }
        }
    }

    public bool IsFadeShown()
    {
        // Reports whether the overlay GameObject is active in the hierarchy, whatever its current
        // alpha.
        return this.fadeToBlackObject.activeInHierarchy;
    }
}
