/*
 * Turns a laboratory queue row's slider, accelerate and instant controls into dispatched events
 * that each carry the row's own GameObject, so listeners can tell which row fired. At startup the
 * row stretches its widget sideways to fill the nearest parent UIPanel.
 */
using UnityEngine;
using System.Collections;

public class TUUILaboratoryQueueItem : MonoBehaviour
{
    private void OnSliderChange(float a)
    {
        EventDispatcher.instance.DispatchEvent(new TUUIEvent_SliderChanged(gameObject, a), true);
    }

    private void OnAccelerateClicked()
    {
        EventDispatcher.instance.DispatchEvent(new TUUIEvent_AccelerateClicked(gameObject), true);
    }

    private void OnInstantClicked()
    {
        EventDispatcher.instance.DispatchEvent(new TUUIEvent_InstantClicked(gameObject), true);
    }

    private IEnumerator Start()
    {
        // The anchoring waits until the end of the first frame instead of running as soon as Start
        // begins.
        yield return new WaitForEndOfFrame();
        UIPanel panel = NGUITools.FindInParents<UIPanel>(base.gameObject);
        UIWidget widget = GetComponent<UIWidget>();
        // Anchors refresh only on enable, so the three calls below apply the new anchors once,
        // right away.
        widget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
        widget.leftAnchor.target = panel.transform;
        widget.rightAnchor.target = panel.transform;
        // With 8 and -8, the row's left and right edges sit 8 units inside the panel's edges.
        widget.leftAnchor.absolute = 8;
        widget.rightAnchor.absolute = -8;
        widget.ResetAnchors();
        widget.MarkAsChanged();
        widget.UpdateAnchors();
        yield break;
    }

    #region Events
    public class TUUIEvent_SliderChanged : TUUIEvent
    {
        public GameObject item;
        /// <summary>
        /// The raw value the slider callback passed to OnSliderChange.
        /// </summary>
        public float stepValue;

        public TUUIEvent_SliderChanged(GameObject srcSlider, float srcStepValue)
        {
            this.item = srcSlider;
            this.stepValue = srcStepValue;
        }
    }

    public class TUUIEvent_AccelerateClicked : TUUIEvent
    {
        public GameObject item;

        public TUUIEvent_AccelerateClicked(GameObject srcSlider)
        {
            this.item = srcSlider;
        }
    }

    public class TUUIEvent_InstantClicked : TUUIEvent
    {
        public GameObject item;

        public TUUIEvent_InstantClicked(GameObject srcSlider)
        {
            this.item = srcSlider;
        }
    }
    #endregion
}
