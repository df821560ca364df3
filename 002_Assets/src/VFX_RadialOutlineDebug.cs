/*
 * Before a camera draws this object, editor included, publishes that camera's world-space frustum
 * corners as _FrustumCornersWS and, where image effects are supported, turns on its depth texture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VFX_RadialOutlineDebug : MonoBehaviour {

	void OnWillRenderObject() {
		Camera actCamera = Camera.current;
		if (!actCamera) {
			return;
		}
		Matrix4x4 data;
		CombinedPostFx.GenerateWorldSpaceFrustumCorners(actCamera, out data);
		Shader.SetGlobalMatrix("_FrustumCornersWS", data);

		bool allowDepthFx = SystemInfo.supportsImageEffects;

		if (allowDepthFx) 
			actCamera.depthTextureMode |= DepthTextureMode.Depth;
	}
}
