/*
 * Marks a renderer for the spectator camera to hide while the camera overlaps it. The static
 * helper adds the marker to each child renderer that lacks one.
 */
using UnityEngine;

public class DisableRenderOnCameraIntersect : MonoBehaviour
{
	public bool affectChildrensRenderers;
	
	
	public static void AddToEachCurrentRendererInChildren( GameObject g )
	{
		foreach ( Renderer r in g.GetComponentsInChildren<Renderer>( g ) )
		{
			if ( r.GetComponent<DisableRenderOnCameraIntersect>() == null )
				r.gameObject.AddComponent<DisableRenderOnCameraIntersect>();
		}
	}
}
