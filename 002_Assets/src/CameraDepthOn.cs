using UnityEngine;

public class CameraDepthOn : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// Camera.current is the camera rendering this object. The depth flag is OR-ed in, so other
	/// depth modes stay set.
	/// </summary>
	void OnWillRenderObject()
	{
		Camera cam = Camera.current;
		if( null == cam )
			return;

		bool supportsImage = SystemInfo.supportsImageEffects;
		if( supportsImage )
		{
			cam.depthTextureMode = cam.depthTextureMode | DepthTextureMode.Depth;
		}
	}

}
