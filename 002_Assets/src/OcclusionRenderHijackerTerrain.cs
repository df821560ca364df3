/*
 * Destroys this terrain component as soon as it wakes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OcclusionRenderHijackerTerrain : MonoBehaviour
{
	void Awake()
	{
		Destroy (this);
	}
}
