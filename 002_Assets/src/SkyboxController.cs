/*
 * Pushes this object's rotation into the global "_SkyMatrix" shader matrix once, at Start.
 */
using UnityEngine;

public class SkyboxController : MonoBehaviour
{
    private Matrix4x4 skyMatrix = Matrix4x4.identity;

    private void ApplySkyTransform()
    {
		if (enabled && gameObject.activeInHierarchy)
		{
			// Zero translation and unit scale leave a rotation-only matrix.
			skyMatrix.SetTRS(Vector3.zero, transform.rotation, Vector3.one);
			Shader.SetGlobalMatrix("_SkyMatrix", skyMatrix);
		}
    }

    private void Start()
    {
        ApplySkyTransform();
    }
}
