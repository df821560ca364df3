/*
 * Aims the object's forward axis at target after each frame's updates.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour 
{
	public Transform target;

	void LateUpdate()
	{
		transform.LookAt(target);	
	}
}
