using UnityEngine;

public class VFX_DynamicBatchDisabler : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
        // Reading and writing the material creates a per-renderer instance.
        renderer.material.color = renderer.material.color;
	}
}
