/*
 * Serializable set of per-state values for a selected UI element.
 */
using System;
using UnityEngine;

[Serializable]
public class TUUISelectedState<T>
{
	public T selectedUp;
	public T selectedHover;
	public T selectedPressed;
	public T selectedDisabled;
	public bool isSelected;
}
