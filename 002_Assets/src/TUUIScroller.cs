/*
 * When a press on this object is released, scrolls the assigned UIScrollView, or one found among
 * its parents, by factor.
 */
using UnityEngine;

public class TUUIScroller : MonoBehaviour
{
	public UIScrollView draggablePanel;
	public float factor = 0.1f;
	private void Start()
	{
		if (draggablePanel == null)
		{
			draggablePanel = NGUITools.FindInParents<UIScrollView>(base.gameObject);
		}
	}
	private void OnPress(bool isPressed)
	{
		if (!isPressed && base.enabled && NGUITools.GetActive(base.gameObject) && draggablePanel != null)
		{
			draggablePanel.Scroll(factor);
		}
	}
}
