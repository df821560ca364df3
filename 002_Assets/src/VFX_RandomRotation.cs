/*
 * On every enable, gives each local Euler axis flagged in rotation, x, y, z in order, a random
 * angle from 0 to 360, leaving the others unchanged.
 */
using UnityEngine;

public class VFX_RandomRotation : MonoBehaviour {

	public bool[] rotation = new bool[3] {false, false, true};
	
	void OnEnable () 
	{
		Vector3 newRotation = transform.localEulerAngles;
		if(rotation[0])
		{
			newRotation.x = Random.Range(0.0f, 360.0f);
		}
		if(rotation[1])
		{
			newRotation.y = Random.Range(0.0f, 360.0f);
		}
		if(rotation[2])
		{
			newRotation.z = Random.Range(0.0f, 360.0f);
		}
		transform.localEulerAngles = newRotation;
	}
}
