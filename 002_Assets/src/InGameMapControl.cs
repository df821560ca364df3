/*
 * Holds the map camera's height and orthographic size, 710 and 400 by default.
 */
using UnityEngine;

public class InGameMapControl : MonoBehaviour
{
	public float cameraHeight = 710f;
	public float orthographicSize = 400f;
}
