/*
 * Sets local scale to the reciprocal of the parent's world scale, on enable and, with updateScale,
 * every LateUpdate, cancelling the parent's scaling; with no parent it uses one.
 */
using UnityEngine;

public class VFX_InverseParentScale : MonoBehaviour {

	public bool updateScale = false;

	Vector3 getInverseScale(){
		Vector3 scale;
		// A zero parent axis gives 0 rather than dividing by zero: parent scale (2, 0.5, 0) gives
		// (0.5, 2, 0).
		scale.x = (transform.parent.lossyScale.x == 0.0f) ? 0.0f : 1.0f / transform.parent.lossyScale.x;
		scale.y = (transform.parent.lossyScale.y == 0.0f) ? 0.0f : 1.0f / transform.parent.lossyScale.y;
		scale.z = (transform.parent.lossyScale.z == 0.0f) ? 0.0f : 1.0f / transform.parent.lossyScale.z;
		return scale;
	}
	// Use this for initialization
	void OnEnable () {
		if(transform.parent != null)
			transform.localScale = getInverseScale();
		else
			transform.localScale = Vector3.one;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(updateScale)
			if(transform.parent != null)
				transform.localScale = getInverseScale();
			else
				transform.localScale = Vector3.one;
	}
}
