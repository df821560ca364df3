/*
 * Publishes this camera's world-space frustum corner vectors as the global _FrustumCornersWS each
 * frame. At the opaque stage, before transparent geometry, it hands the image to
 * CombinedPostFx.PreFx, or copies it through unchanged when no such component is set or found.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("Image Effects/Combined Pre Fx")]
[RequireComponent (typeof(Camera))]
public class CombinedPreFx : PostEffectsBase
{
	private CombinedPostFx m_combinedPostFx;
	private Matrix4x4 m_frustumCorners = new Matrix4x4();


	override protected void OnEnable()
	{
		OnEnableBase();
	}

	override protected void Start()
	{
		StartBase();
	}

	public void SetScript(CombinedPostFx script)
	{
		m_combinedPostFx = script;
	}

	public void LateUpdate()
	{
		CombinedPostFx.GenerateWorldSpaceFrustumCorners(camera, out m_frustumCorners);
		Shader.SetGlobalMatrix("_FrustumCornersWS", m_frustumCorners);
	}

	[ImageEffectOpaque]
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// The lookup happens lazily here, so calling SetScript is optional.
		if (m_combinedPostFx == (CombinedPostFx)null)
		{
			m_combinedPostFx = this.GetComponent<CombinedPostFx>();
		}
		
		if (m_combinedPostFx != (CombinedPostFx)null)
		{
			m_combinedPostFx.PreFx(source, destination);
		}
		else
		{
			Graphics.Blit (source, destination);
		}
	}

	override protected bool CheckResources ()
	{
		return true;
	}
}
