/*
 * Whenever UICamera reports a screen resize while this component is enabled, asks every UIRoot to
 * update anchors and reprocess text.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResolutionWatcher : MonoBehaviour
{

    void Awake()
    {
        // Removing first keeps the handler subscribed only once when both Awake and OnEnable run.
        UICamera.onScreenResize -= OnResize;
        UICamera.onScreenResize += OnResize;
    }

    void OnEnable()
    {
        UICamera.onScreenResize -= OnResize;
        UICamera.onScreenResize += OnResize;
    }

    void OnDisable()
    {
        UICamera.onScreenResize -= OnResize;
    }

    void OnResize()
    {
        UIRoot.Broadcast("UpdateAnchors");
        UIRoot.Broadcast("ProcessText");
    }
}
