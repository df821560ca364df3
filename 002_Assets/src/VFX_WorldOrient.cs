/*
 * Resets the object to world-aligned rotation at start and, if enabled, each late update.
 */
using UnityEngine;

public class VFX_WorldOrient : MonoBehaviour
{
	public bool updateOrientation = true;

	void Start()
	{
		transform.rotation = Quaternion.identity;
	}
	
	void LateUpdate()
	{
		if (updateOrientation)
		{
			transform.rotation = Quaternion.identity;
		}
	}
}
