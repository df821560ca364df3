using System.Collections;
using UnityEngine;

/// <summary>
/// Stretch or shrink the scale of a game object's transform to match the space between
/// two anchors.  Can be used, for example, to easily stretch sprites between two points. 
/// </summary>

[ExecuteInEditMode]
public class TUUIAnchorStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BothKeepAspect,
	}

	public Style       style;
	public Transform   anchor1;
	public Transform   anchor2;
	public bool        centerPosition;
	public Vector2     relativeSize				= Vector2.one;
	public bool        invertRelativeSize;

	private Vector2    lastScreenSize;
    private Vector3    vLastAnchor1Pos;
    private Vector3    vLastAnchor2Pos;

    /// <summary>
    /// Work is only started when the screen size or either anchor's world position has changed, so
    /// a static layout costs one comparison per frame.
    /// </summary>
    void Update()
	{
		if (anchor1 != null && anchor2 != null && style != Style.None)
		{
			if (lastScreenSize.x != Screen.width || lastScreenSize.y != Screen.height || 
                vLastAnchor1Pos != anchor1.transform.position || vLastAnchor2Pos != anchor2.transform.position)
			{
				lastScreenSize = new Vector2(Screen.width, Screen.height);
                vLastAnchor1Pos = anchor1.transform.position;
                vLastAnchor2Pos = anchor2.transform.position;
                // A new coroutine is started for every detected change, so several may be pending
                // at once; each recomputes from current positions, so the last one wins.
                StartCoroutine(Resize());
			}
		}
	}

	private IEnumerator Resize()
	{
		yield return null;  // Wait till the end of the frame so the anchors can have a chance to adjust their transforms

		if (anchor1 != null && anchor2 != null)
		{
			// Find the center point between the two anchors, if the object should be centered
			Vector3 center = anchor1.transform.position;
			if (centerPosition)
			{
				center += (anchor2.transform.position - anchor1.transform.position) * 0.5f;
			}
			if (style == Style.Horizontal)
			{
				center.y = transform.position.y;
			}
			else if (style == Style.Vertical)
			{
				center.x = transform.position.x;
			}
			center.z = transform.position.z;
			transform.position = center;

			// The anchors are converted into the parent's space because localScale is measured
			// there; this needs a parent, and a root object would throw here.
			Vector3 anchor1Pos = transform.parent.transform.InverseTransformPoint(anchor1.transform.position);
			Vector3 anchor2Pos = transform.parent.transform.InverseTransformPoint(anchor2.transform.position);

			// Scale the widget
			Vector3 newScale = anchor2Pos - anchor1Pos;
			newScale.z = transform.localScale.z;

			if (invertRelativeSize)
			{
				// A relativeSize component of zero gives an infinite scale here.
				newScale.x /= relativeSize.x;
				newScale.y /= relativeSize.y;
			}
			else
			{
				newScale.x *= relativeSize.x;
				newScale.y *= relativeSize.y;
			}
			// Abs keeps the scale positive when anchor2 lies left of or below anchor1.
			newScale.x = Mathf.Abs(newScale.x);
			newScale.y = Mathf.Abs(newScale.y);
			if (style == Style.Horizontal)
			{
				newScale.y = transform.localScale.y;
			}
			else if (style == Style.Vertical)
			{
				newScale.x = transform.localScale.x;
			}
			else if (style == Style.BothKeepAspect) 
			{
				// BothKeepAspect uses the smaller side for both axes, so the result always fits
				// between the anchors.
				if (newScale.x < newScale.y) 
				{
					newScale.y = newScale.x;
				}
				else 
				{
					newScale.x = newScale.y;
				}
			}
			transform.localScale = newScale;
		}
	}
}
