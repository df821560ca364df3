/*
 * Selected-state vectors, with every state defaulting to (1, 1, 1).
 */
using UnityEngine;

[System.Serializable]
public class TUUISelectedStateVector3 : TUUISelectedState<Vector3>
{
	public TUUISelectedStateVector3()
	{
		Vector3 vector = new Vector3(1f, 1f, 1f);
		selectedUp = vector;
		selectedHover = vector;
		selectedPressed = vector;
		selectedDisabled = vector;
	}
}
