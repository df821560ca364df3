/*
 * Every frame, in edit mode too, sizes each UIWidget on this object to the world bounds of the
 * targets' widgets plus pixel padding, then moves this object to suit the widget's pivot. Pivots
 * other than BottomLeft, TopLeft and Center leave the position alone.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode()]
public class UIWrapContents : MonoBehaviour {
	public GameObject targets;
	public float topPadding;
	public float bottomPadding;
	public float leftPadding;
	public float rightPadding;
	public Transform[] objectsToIgnore;

	void Start () {
		if (!targets) {
			Logging.Logger.Error<GameLog>(GameLog.INTERFACES, "No UIPanel is targeted", this);
		}
	}
	
	void Update () {

		UIWidget[] allWidgets = GetComponents<UIWidget>();
		if(targets) {


            Bounds bounds;
            // Ignored objects count only if the array is non-empty and every entry is active; one
            // inactive entry drops the whole list.
            if (objectsToIgnore != null && objectsToIgnore.Length > 0 && objectsToIgnore.All(a => a.gameObject.activeInHierarchy))
            {
                bounds = NGUIMath.CalculateAbsoluteWidgetBounds(targets.transform, objectsToIgnore);
            }
            else
            {
                bounds = NGUIMath.CalculateAbsoluteWidgetBounds(targets.transform);
            }

            int height = this.transform.GetComponentInParents<UIRoot>().manualHeight;
			foreach(UIWidget widget in allWidgets) {
				// Width is extents.x × manualHeight plus both paddings: 0.25 × 720 = 180, plus 10
				// + 10, gives 200.
				widget.SetDimensions((int)(bounds.extents.x*height + rightPadding + leftPadding), (int)(bounds.extents.y*height + topPadding + bottomPadding));
				if(widget.pivot == UIWidget.Pivot.BottomLeft) {
					// Padding is turned back into a world offset by /height*2: 10 / 720 × 2 ≈
					// 0.028.
					transform.position = new Vector3(bounds.min.x - leftPadding/height*2, bounds.min.y - bottomPadding/height*2, transform.localPosition.z);
				} else if(widget.pivot == UIWidget.Pivot.TopLeft) {
					transform.position = new Vector3(bounds.min.x - leftPadding/height*2, bounds.max.y + topPadding/height*2, transform.localPosition.z);
				} else if(widget.pivot == UIWidget.Pivot.Center) {
					transform.position = bounds.center;
				}
			}
		}
	}
}
