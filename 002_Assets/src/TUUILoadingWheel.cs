/*
 * Shows or hides a loading overlay in response to UIShowLoadingWheelEvent and writes the reported
 * percentage into its label; the overlay starts hidden.
 */
using Assets.Scripts.Game.Events.Notifications;
using UnityEngine;

public class TUUILoadingWheel : MonoBehaviour
{
    private GameObject container;
    public UILabel label;

    void Awake()
    {
        // Throws if there is no child named Container, because Find then returns null.
        container = transform.Find("Container").gameObject;
        SetEnable(false);
    }

    private void OnEnable()
    {
        EventDispatcher.instance.AddEventListener<UIShowLoadingWheelEvent>(this, SetEnable);
    }

    private void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<UIShowLoadingWheelEvent>(SetEnable);
    }

    private void SetEnable(UIShowLoadingWheelEvent loadingEvent)
    {
        SetEnable(loadingEvent.isShowing);
        // Example: percentage 42 gives Loading... and 42% on two lines; the text is written even
        // when the event hides the overlay.
        label.text = "Loading...\n" + loadingEvent.percentage + "%";
    }

    private void SetEnable(bool enable)
    {
        container.SetActive(enable);
    }
}
