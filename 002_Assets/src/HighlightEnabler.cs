/*
 * Turns on a constant highlight in the chosen colour on each HighlightableObject found when
 * enabled, and turns it off when disabled.
 */
using UnityEngine;

public class HighlightEnabler : MonoBehaviour
{
	public Color color = Color.red;

	void OnEnable()
	{
		var objects = FindObjectsOfType(typeof(HighlightableObject)) as HighlightableObject[];
		foreach (var o in objects)
			o.ConstantOn(color);
	}

	void OnDisable()
	{
		var objects = FindObjectsOfType(typeof(HighlightableObject)) as HighlightableObject[];
		foreach (var o in objects)
			o.ConstantOff();
	}
}
