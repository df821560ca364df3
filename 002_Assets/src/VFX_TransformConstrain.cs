/*
 * Once at Start, copies the chosen local position, scale and Euler axes of a target transform onto
 * this one; each flag array holds x, y, z in order. The object needs a parent, and a non-empty
 * targetName replaces the inspector target with the parent's child of that name.
 */
using UnityEngine;

public class VFX_TransformConstrain : MonoBehaviour 
{
	public string targetName;
	public Transform TargetObject;
	public bool[] position = new bool[3];
	public bool[] scale = new bool[3];
	public bool[] rotation = new bool[3];
	
	void Start () 
	{
		int length = targetName.Length;
		GameObject parent = transform.parent.gameObject;
		Transform tmp = parent.transform.Find(targetName);
		// An empty name keeps the inspector TargetObject, so with any flag set, one of the two
		// must yield a transform.
		if(length != 0){
			TargetObject = tmp;
		}
		Vector3 newScale = transform.localScale;
		Vector3 newRotation = transform.localEulerAngles;
		Vector3 newPosition = transform.localPosition;
		if(position[0])
		{
			newPosition.x = TargetObject.transform.localPosition.x;
		}
		if(position[1])
		{
			newPosition.y = TargetObject.transform.localPosition.y;
		}
		if(position[2])
		{
			newPosition.z = TargetObject.transform.localPosition.z;
		}
		
		
		if(scale[0])
		{
			newScale.x = TargetObject.transform.localScale.x;
		}
		if(scale[1])
		{
			newScale.y = TargetObject.transform.localScale.y;
		}
		if(scale[2])
		{
			newScale.z = TargetObject.transform.localScale.z;
		}
		
		if(rotation[0])
		{
			newRotation.x = TargetObject.localEulerAngles.x;
		}
		if(rotation[1])
		{
			newRotation.y = TargetObject.localEulerAngles.y;
		}
		if(rotation[2])
		{
			newRotation.z = TargetObject.localEulerAngles.z;
		}
		
		transform.localPosition = newPosition;
		transform.localScale = newScale;
		transform.localEulerAngles = newRotation;
	}
}
