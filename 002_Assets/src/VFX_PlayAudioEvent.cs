/*
 * Posts clipName as a PlaySound event on this object once, at Start.
 */
using UnityEngine;

public class VFX_PlayAudioEvent : MonoBehaviour {

	public string clipName = "";

	// Use this for initialization
	void Start () 
	{
		AudioManager.PostEvent(clipName, Fabric.ActionType.PlaySound, gameObject);	
	}
	
	void Update()
	{
	
	}
	
}
