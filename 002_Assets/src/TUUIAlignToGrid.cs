/*
 * Fits a label showing dataString into the space before a grid's first entry, and shortens it with
 * "..." when it is too wide. On the first layout, spacingWidget's right edge is anchored to the
 * left side of the first widget under the grid other than the grid's own, so the width of
 * spacingWidget is the room available. Each Update redoes the layout only when dataString or that
 * width has changed since the last pass. It then records where the label ends in dropdownXPos.
 */
using UnityEngine;

public class TUUIAlignToGrid : MonoBehaviour
{
	private void Update()
	{
		if (this.dataString.IsNullOrWhiteSpace())
		{
			return;
		}
		// Nothing to redo when both the text and the available width match the last layout.
		if (this.lastDataString == this.dataString && this.spacingWidgetWidth == this.spacingWidget.width)
		{
			return;
		}
		// The width changed but the text did not, and the grid is empty: skip, leaving the cache
		// as it was so the check runs again next frame.
		if (this.lastDataString == this.dataString && this.grid.itemsCount < 1)
		{
			return;
		}
		// This search runs again on each pass until a widget other than the grid itself is found.
		if (this.gridEntry1 == null)
		{
			foreach (UIWidget uiwidget in this.grid.GetComponentsInChildren<UIWidget>())
			{
				if (uiwidget.gameObject != this.grid.gameObject)
				{
					this.gridEntry1 = uiwidget;
					break;
				}
			}
			if (this.gridEntry1)
			{
				this.spacingWidget.rightAnchor.target = this.gridEntry1.transform;
				this.spacingWidget.rightAnchor.relative = 0f;
				this.spacingWidget.rightAnchor.SetHorizontal(null, -1f);
				// Reset, mark and update in this order, so the new anchor takes effect before
				// spacingWidget.width is read below.
				this.spacingWidget.ResetAnchors();
				this.spacingWidget.MarkAsChanged();
				this.spacingWidget.UpdateAnchors();
			}
		}
		string text = this.dataString;
		// Dropping the right anchor and using ResizeFreely lets the label grow to fit its text
		// instead of being held to an anchored width.
		this.labelComponent.rightAnchor.target = null;
		this.labelComponent.overflowMethod = UILabel.Overflow.ResizeFreely;
		this.labelComponent.text = text;
		// The size measurements below are taken after this call for this label.
		this.labelComponent.UpdateNGUIText();
		float num = text.CalculatePrintedSize().x;
		float num2 = "...".CalculatePrintedSize().x;
		int num3 = this.spacingWidget.width;
		if (this.insertWidget)
		{
			// Space left after the insert widget and a 4-unit gap; for example, a spacing width of
			// 200 and an insert width of 30 give 166.
			num3 -= this.insertWidget.width + 4;
		}
		if (num > ((float)num3))
		{
			// Removes one character at a time and measures the prefix plus "..." until the sum is
			// strictly below the limit. Example with a limit of 166 and "..." measuring 12: it
			// stops at the first prefix narrower than 154. If even "..." alone does not fit, the
			// text ends up empty.
			for (int i = text.Length; i > 0; i--)
			{
				text = text.Substring(0, text.Length - 1);
				num = text.CalculatePrintedSize().x + num2;
				if (num < ((float)num3))
				{
					text += "...";
					break;
				}
			}
		}
		this.labelComponent.text = text;
		// Read after the text is set, so with ResizeFreely this is the right edge of the label as
		// shown.
		this.dropdownXPos = base.gameObject.transform.localPosition.x + (float)this.labelComponent.width;
		this.spacingWidgetWidth = this.spacingWidget.width;
		this.lastDataString = this.dataString;
	}

	private int spacingWidgetWidth;

	private UIWidget gridEntry1;

	public UIWidget spacingWidget;

	public UILabel labelComponent;

	public TUUIGrid grid;

	public bool truncate;

	/// <summary>
	/// Holds -9999 until the first layout finishes.
	/// </summary>
	public float dropdownXPos = -9999f;

	/// <summary>
	/// Starts empty rather than null; since blank strings return early, the first non-blank
	/// dataString differs from it.
	/// </summary>
	public string lastDataString = string.Empty;

	public string dataString;

	public UIWidget insertWidget;
}
