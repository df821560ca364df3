/*
 * Selected-state colours that default to white, with gray for the disabled state.
 */
using UnityEngine;

[System.Serializable]
public class TUUISelectedStateColor : TUUISelectedState<Color>
{
	public TUUISelectedStateColor()
	{
		selectedUp = Color.white;
		selectedHover = Color.white;
		selectedPressed = Color.white;
		selectedDisabled = Color.gray;
	}
}
