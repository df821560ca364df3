/*
 * Every frame, in the editor as well as in play, this moves its object to a chosen corner, edge
 * midpoint or centre of targetObject's combined widget bounds, then shifts it by offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIAlignToPanel : MonoBehaviour {

	public GameObject targetObject;
	public Vector2 offset;
	
	public enum Vert { Top, Middle, Bottom }
	public enum Horiz { Left, Center, Right }
	public Horiz horiz;
	public Vert vert;

	public UIAlignToPanel()
	{
	}

	// Update is called once per frame
	void Update () {
		Bounds absWidgetBounds = NGUIMath.CalculateAbsoluteWidgetBounds(targetObject.transform);

		// Starting from the centre keeps z at the bounds' centre depth, because the two switches
		// only replace x and y.
		Vector3 targetPos = absWidgetBounds.center;
		switch (vert) {
			case Vert.Bottom:
				targetPos.y = absWidgetBounds.min.y;
				break;

			case Vert.Middle:
				targetPos.y = absWidgetBounds.center.y;
				break;

			case Vert.Top:
				targetPos.y = absWidgetBounds.max.y;
				break;
		}
		switch (horiz) {
			case Horiz.Left:
				targetPos.x = absWidgetBounds.min.x;
				break;

			case Horiz.Right:
				targetPos.x = absWidgetBounds.max.x;
				break;

			case Horiz.Center:
				targetPos.x = absWidgetBounds.center.x;
				break;

		}
		// The cast adds the 2D offset with z = 0. For example, Right/Top with offset (5, -3) lands
		// 5 units right of and 3 below the top-right corner.
		targetPos += (Vector3)offset;

		transform.position = targetPos;
	}
}
