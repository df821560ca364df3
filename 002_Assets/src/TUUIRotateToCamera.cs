using UnityEngine;

/// <summary>
/// Billboards the widget by copying the main camera's rotation each frame; needs a camera tagged
/// main.
/// </summary>
public class TUUIRotateToCamera : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Copying rather than looking at the camera keeps every billboard parallel to the screen.
		transform.rotation = Camera.main.transform.rotation	;
	}
}
