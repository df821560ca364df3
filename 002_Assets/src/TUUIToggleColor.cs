/*
 * Sets widgetToColor to selectedColor or unSelectedColor each time the required UIToggle's value
 * changes. It subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class TUUIToggleColor : MonoBehaviour
{
	private UIToggle toggle;

	public UIWidget widgetToColor;

	public Color selectedColor;

	public Color unSelectedColor;

	private void Awake()
	{
		if (this.toggle == null)
		{
			this.toggle = base.GetComponent<UIToggle>();
		}
		EventDelegate.Add(this.toggle.onChange, new EventDelegate.Callback(this.ToggleStateChanged));
	}

	private void OnDestroy()
	{
		EventDelegate.Remove(this.toggle.onChange, new EventDelegate.Callback(this.ToggleStateChanged));
	}

	private void ToggleStateChanged()
	{
		if (this.toggle.value)
		{
			this.widgetToColor.color = this.selectedColor;
		}
		else
		{
			this.widgetToColor.color = this.unSelectedColor;
		}
	}
}
