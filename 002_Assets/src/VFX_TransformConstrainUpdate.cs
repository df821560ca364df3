/*
 * Each LateUpdate copies chosen axes of TargetObject's position, rotation and scale onto this
 * transform, in world or local space per worldSpace. Unticked axes keep their current values, and
 * each bool array holds x, y, z in that order.
 */
using UnityEngine;

public class VFX_TransformConstrainUpdate : MonoBehaviour {

	public string targetName;
	public Transform TargetObject;

	public bool worldSpace = false;

	public bool[] position = new bool[3];
	public bool[] scale = new bool[3];
	public bool[] rotation = new bool[3];

	// Use this for initialization
	void Start() {
		// A non-empty targetName replaces TargetObject with the child found by Transform.Find
		// under this object's parent, or null if none matches; an empty name keeps the inspector
		// reference.
		bool hasTargetName = targetName.Length > 0;
		GameObject shipChassis = this.transform.parent.gameObject;
		Transform rightWing = shipChassis.transform.Find (targetName);
		if (hasTargetName) {
			TargetObject = rightWing;
		}
	}

	// Update is called once per frame
	void LateUpdate () {

		// pos holds scale, which is always read and written as localScale, even in world-space
		// mode.
		Vector3 pos = transform.localScale;
		Vector3 angles;
		if(worldSpace)
			angles = transform.eulerAngles;
		else
			angles = transform.localEulerAngles;
		Vector3 localPos;
		if(worldSpace)
			localPos = transform.position;
		else
			localPos = transform.localPosition;

		Vector3 parentPos;
		Vector3 parentAngles;
		if(worldSpace)
		{
			parentPos = TargetObject.transform.position;
			parentAngles = TargetObject.transform.eulerAngles;
		}
		else
		{
			parentPos = TargetObject.transform.localPosition;
			parentAngles = TargetObject.transform.localEulerAngles;
		}

		if (position [0])
			localPos.x = parentPos.x;
		if (position [1])
			localPos.y = parentPos.y;
		if (position [2])
			localPos.z = parentPos.z;

		if (scale [0])
			pos.x = TargetObject.transform.localScale.x;
		if (scale [1])
			pos.y = TargetObject.transform.localScale.y;
		if (scale [2])
			pos.z = TargetObject.transform.localScale.z;


		// Rotation copies Euler angles per axis, so rotation {false, true, false} matches only the
		// target's y angle.
		if (rotation [0])
			angles.x = parentAngles.x;
		if (rotation [1])
			angles.y = parentAngles.y;
		if (rotation [2])
			angles.z = parentAngles.z;

		if(worldSpace)
		{
			transform.position = localPos;
			transform.localScale = pos;
			transform.eulerAngles = angles;
		}
		else
		{
			transform.localPosition = localPos;
			transform.localScale = pos;
			transform.localEulerAngles = angles;
		}
	
	}
}
