/*
 * Scrolls an NGUI scroll view sideways so that a selected grid item becomes fully visible.
 * ItemSelected waits for the end of the frame and tests whether the item's cell sticks out of the
 * panel's clip region on either side. If it does, a float tweener moves tweenerParamX from the
 * current drag amount to one that lines up that edge.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollView))]
public class TUUIScrollToSelectedItem : MonoBehaviour
{
	public UIGrid grid;
	public float duration = 0.5f;
	private UIScrollView draggablePanel;
	private UIPanel panel;
	private TUUITweenFloatParam tweenerX;
	private float _tweenerParamX;
	private void Start()
	{
		draggablePanel = GetComponent<UIScrollView>();
		panel = GetComponent<UIPanel>();
	}
	/// <summary>
	/// Setting this value moves the scroll view; the TUUITweenFloatParam tweener writes it by name
	/// on each step.
	/// </summary>
	public float tweenerParamX
	{
		get
		{
			return _tweenerParamX;
		}
		set
		{
			_tweenerParamX = value;
			draggablePanel.SetDragAmount(_tweenerParamX, 0f, false);
		}
	}
	private System.Collections.IEnumerator ItemSelected(GameObject item)
	{
		yield return new WaitForEndOfFrame();
		if (!(draggablePanel == null) && !(grid == null) && base.enabled)
		{
			Bounds bounds = draggablePanel.bounds;
			Vector4 baseClipRegion = panel.finalClipRegion;
			if (grid.cellWidth > 0f && bounds.size.x > 0f && bounds.size.y > 0f)
			{
				Vector3 vector = base.transform.InverseTransformPoint(item.transform.position);
				// flag means the cell's left edge lies left of the clip region, and flag2 means
				// its right edge lies right of it; a fully visible item leaves both false, and
				// nothing scrolls.
				bool flag = baseClipRegion.x - baseClipRegion.z * 0.5f > vector.x - grid.cellWidth * 0.5f;
				bool flag2 = baseClipRegion.x + baseClipRegion.z * 0.5f < vector.x + grid.cellWidth * 0.5f;
				if (!flag && !flag2)
				{
					yield break;
				}
				float num = baseClipRegion.z * 0.5f;
				float num2 = baseClipRegion.w * 0.5f;
				// The clip centre can range from bounds.min.x plus half the clip width to
				// bounds.max.x minus it, widened by the soft-clip border.
				float num3 = bounds.min.x + num;
				float num4 = bounds.max.x - num;
				float num5 = bounds.min.y + num2;
				float num6 = bounds.max.y - num2;
				if (panel.clipping == UIDrawCall.Clipping.SoftClip)
				{
					num3 -= panel.clipSoftness.x;
					num4 += panel.clipSoftness.x;
					num5 -= panel.clipSoftness.y;
					num6 += panel.clipSoftness.y;
				}
				// Example: clip width 400, cell width 100, item at x 250 (flag2). The target
				// centre is 250 + 200 - 400 + 50 = 100, so the right edges meet at 300;
				// InverseLerp then maps that centre to 0..1.
				float num7 = Mathf.InverseLerp(num3, num4, vector.x + baseClipRegion.z * 0.5f + (flag2 ? (-baseClipRegion.z + grid.cellWidth * 0.5f) : (-grid.cellWidth * 0.5f)));
				float num8 = Mathf.InverseLerp(num3, num4, baseClipRegion.x);
				// The tweener is created once and reused, so a new selection restarts it from the
				// current position.
				if (tweenerX == null)
				{
					tweenerX = UITweener.Begin<TUUITweenFloatParam>(base.gameObject, duration);
				}
				tweenerX.paramComponent = this;
				tweenerX.paramName = "tweenerParamX";
				tweenerX.method = UITweener.Method.EaseInOut;
				tweenerX.from = num8;
				tweenerX.to = num7;
				tweenerX.ResetToBeginning();
				tweenerX.Play(true);
			}
		}
		yield break;
	}
	private void Update()
	{
	}
}
