/*
 * Makes this object trail its parent's rotation. Each LateUpdate slerps rotationFollowSpeed ×
 * deltaTime of the way from its last world rotation to the parent rotation times the starting
 * local rotation; speed 5 at 0.02 s gives 10%. OnDisable restores it.
 */
using UnityEngine;

public class VFX_WorldRotationFollow : MonoBehaviour {
	Quaternion startingLocalRotation;
	Quaternion lastWorldRotation;

	public float rotationFollowSpeed = 1;

	void OnEnable() {
		startingLocalRotation = transform.localRotation;
		lastWorldRotation = transform.rotation;
	}

	void OnDisable() {
		transform.localRotation = startingLocalRotation;
	}

	// Update is called once per frame
	void LateUpdate () {
		Quaternion newWorldRot = transform.parent.rotation * startingLocalRotation;

		transform.rotation = Quaternion.Slerp(lastWorldRotation, newWorldRot, rotationFollowSpeed * Time.deltaTime);
		lastWorldRotation = transform.rotation;
	}
}
