/*
 * Draws a 5-unit forward arrow 2 units above the selected object.
 */
using UnityEngine;

public class OrientationArrowGizmo : MonoBehaviour {

	void OnDrawGizmosSelected()
	{
		DrawArrow.ForGizmo(transform.position + new Vector3(0, 2,0), transform.rotation * Vector3.forward*5, 0.25f);
	}
}
