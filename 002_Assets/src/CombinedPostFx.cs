/*
 * Applies a two-stage camera image effect. PreFx is driven from the opaque stage by CombinedPreFx
 * and adds screen-space ambient occlusion and scattering fog. PostFx runs from OnRenderImage and
 * combines bloom, highlighting, 3D LUT color grading, vignetting and FXAA in one composition pass.
 * Fog settings are published as global shader properties and keywords, so any shader can read
 * them. OnPostRender asks the HighlightingEffect on the same object whether anything needs
 * highlighting, and PostFx reads that flag in the same frame.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Combined Post Fx")]
[RequireComponent (typeof(Camera))]
public class CombinedPostFx : PostEffectsBase
{
	public enum FogMode {
	    AbsoluteYAndDistance = 0,
	    AbsoluteY = 1,
	    Distance = 2,
	    RelativeYAndDistance = 3,
		Scattering = 4
	};

	/// <summary>
	/// Values are used directly as pass indices of m_postFxShader, so they must follow that
	/// shader's pass order.
	/// </summary>
	private enum ShaderPass {
		PreFx = 0,
		PostFxEverythingGamma = 1,
		PostFxEverythingLinear = 2,
		PreFxNoAO = 3
	};

	public float m_vignetteIntensity = 0.375f;
	public float m_bloomIntensity = 1.0f;
	/// <summary>
	/// In the non-HDR branch BrightFilter divides by one minus this value, so it has to stay below
	/// 1.
	/// </summary>
	public float m_bloomThreshhold = 0.5f;
	/// <summary>
	/// PostFx raises values below 1 to 1 and writes the clamped value back into this field.
	/// </summary>
	public int m_bloomBlurIterations = 2;
	public float m_sepBlurSpread = 1.5f;

	public float m_SAOintensity = 0.5f;
	public float m_SAOradius = 0.2f;
	public int m_SAOblurIterations = 1;
	public float m_SAOblurFilterDistance = 1.25f;
	public float m_SAOdepthCutoff = 100.0f;

	public float m_FXAAedgeThresholdMin = 0.05f;
	public float m_FXAAedgeThreshold = 0.2f;
	public float m_FXAAedgeSharpness = 4.0f;

	public Shader m_postFxShader = null; 
	public Shader m_downsizeShader = null; 
	public Shader m_brightpassShader = null; 
	public Shader m_separableBlurShader = null; 
	public Shader m_AOShader = null; 

	public Texture2D m_clutTex2D = null; // LUT taken as a 2D texture (c.f. Unity's Color Correction image effect)
	/// <summary>
	/// Built lazily on the first PostFx, either from m_clutTex2D or as an identity LUT. Each
	/// Convert or SetIdentityLut destroys and replaces it.
	/// </summary>
	private Texture3D m_converted3DLut = null; // we really use LUTs as 3D textures ...

	/// <summary>
	/// Right-shift applied to the source size for the first AO target: 0 keeps full size, 1 halves
	/// it and 2 quarters it.
	/// </summary>
	public int m_SAOdownsample;

	public Texture2D m_SAOrand = null;

	public float m_height = 0.0f;
	public Color m_outscatteringAmount;
	public Color m_inscatteringAmount;

	/// <summary>
	/// Only Scattering makes PostFogDraw enable the CUSTOM_FOG_ON keyword.
	/// </summary>
	private CombinedPostFx.FogMode m_fogMode = CombinedPostFx.FogMode.Scattering;
	public float m_startDistance = 200.0f;
	public float m_globalDensity = 1.0f;
	public float m_heightFogDensity = 1.0f;
	public float m_heightScale = 100.0f;
	public Color m_globalFogColor = Color.grey;
	public Color m_heightFogColor = Color.grey;

	public bool useSAO = false;
	/// <summary>
	/// Tracks which of the two global fog keywords is enabled, so PostFogDraw touches the keywords
	/// only when the state changes.
	/// </summary>
	private bool m_customFogOn = false;
	private bool m_doHdr = false;

	private Material m_postFxMaterial = null;
	private Material m_downsizeMaterial = null;
	private Material m_brightpassMaterial = null;
	private Material m_separableBlurMaterial = null;
	private Material m_AOMaterial = null;
	/// <summary>
	/// Holds the first directional light found and is kept once set.
	/// </summary>
	private Light m_sun = null;
	
	private HighlightingEffect m_highlightingEffectScript = null;
	/// <summary>
	/// Set in OnPostRender and read by PostFx for the same frame.
	/// </summary>
	private bool m_stuffToHighlight = false;
	
	override protected void OnEnable()
	{
		OnEnableBase();
	}

	override protected void Start()
	{
		m_highlightingEffectScript = this.GetComponent<HighlightingEffect>();
		m_stuffToHighlight = false;

		StartBase();
	}

	void OnDestroy()
	{
		if (m_postFxMaterial)
		{
			DestroyImmediate(m_postFxMaterial); m_postFxMaterial = null;
		}
	}

	/// <summary>
	/// Returns the global fog keywords to the off state so shaders stop applying custom fog while
	/// this component is disabled.
	/// </summary>
	protected void OnDisable()
	{
		Shader.DisableKeyword("CUSTOM_FOG_ON");
		Shader.EnableKeyword("CUSTOM_FOG_OFF");
		m_customFogOn = false;
	}

	override protected bool CheckResources()
	{
		// Passing each existing material back in lets it be reused across frames. When the
		// platform lacks support, the component reports auto-disable and the callers fall back to
		// a plain copy.
		CheckSupport(false); 
		m_postFxMaterial = CheckShaderAndCreateMaterial(m_postFxShader, m_postFxMaterial);
		m_downsizeMaterial = CheckShaderAndCreateMaterial(m_downsizeShader, m_downsizeMaterial);
		m_brightpassMaterial = CheckShaderAndCreateMaterial(m_brightpassShader, m_brightpassMaterial);
		m_separableBlurMaterial = CheckShaderAndCreateMaterial(m_separableBlurShader, m_separableBlurMaterial);
		m_AOMaterial = CheckShaderAndCreateMaterial(m_AOShader, m_AOMaterial);

		if (!isSupported)
			ReportAutoDisable ();
		return isSupported;
	}

	public bool ReadyForAction()
	{
		return isSupported;
	}
	
	/// <summary>
	/// Fills a 16-cube in which each texel's color equals its normalized coordinate, so lookups
	/// return the input color. With steps of 1/15, index 0 gives 0 and index 15 gives 1.0; red
	/// follows x, green y and blue z.
	/// </summary>
	public void SetIdentityLut() {
		int dim = 16;
		Color[] newC = new Color[dim*dim*dim];
		float oneOverDim = 1.0f / (1.0f * dim - 1.0f);   

	    for(int i = 0; i < dim; i++) {
	        for(int j = 0; j < dim; j++) {
	            for(int k = 0; k < dim; k++) {
	                newC[i + (j*dim) + (k*dim*dim)] = new Color((i * 1.0f) * oneOverDim, (j * 1.0f) * oneOverDim, (k * 1.0f) * oneOverDim, 1.0f);
	            }
	        }
	    }

	    if (m_converted3DLut)
	    	DestroyImmediate (m_converted3DLut);
		m_converted3DLut = new Texture3D (dim, dim, dim, TextureFormat.ARGB32, false);
		m_converted3DLut.SetPixels (newC);
		m_converted3DLut.Apply ();
	}

	/// <summary>
	/// Accepts a strip whose height equals the floor of the square root of its width. For example,
	/// 256x16 passes because sqrt 256 = 16, while 256x15 fails; null also fails.
	/// </summary>
	public bool ValidDimensions(Texture2D tex2d) {
		if (!tex2d) return false;
		int h = tex2d.height;
		if (h != Mathf.FloorToInt(Mathf.Sqrt(tex2d.width))) 
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Rearranges a horizontal strip of dim slices, each dim pixels square, into a dim-cubed 3D
	/// texture. Invalid input logs and returns without touching the current LUT, so PostFx falls
	/// back to identity when none exists.
	/// </summary>
	public void Convert (Texture2D temp2DTex) {
		// check if you are good ...
		if (temp2DTex == (Texture2D)null) {
			Debug.LogError("Couldn't color correct with 3D LUT texture. Image Effect will be disabled.");
			return;
		}
		
		int dim = temp2DTex.width * temp2DTex.height;
		dim = temp2DTex.height;
		
		if (!ValidDimensions(temp2DTex)) {
			Debug.LogWarning ("The given 2D texture " + temp2DTex.name + " cannot be used as a 3D LUT.");
			return;
		}

		Color[] c = temp2DTex.GetPixels();
		Color[] newC = new Color[c.Length];

		// slices size
		for(int i = 0; i < dim; i++) {
			for(int j = 0; j < dim; j++) {
				for(int k = 0; k < dim; k++) {
					// inefficient copy, but only done once on load
					int j_ = dim-j-1;
					// GetPixels is row-major from the bottom row, with rows dim*dim wide. Slice k
					// starts at column k*dim, i is the column inside the slice, and j_ counts rows
					// from the top, so green 0 sits on the strip's top row. For dim 16, texel (3,
					// 0, 2) reads row 15, column 35.
					newC[i + (j*dim) + (k*dim*dim)] = c[k*dim+i+j_*dim*dim];
				}
			}
		}

		// clean up former 3d lut
	    if (m_converted3DLut)
	    	DestroyImmediate (m_converted3DLut);

		// generate new 3d lut
		m_converted3DLut = new Texture3D (dim, dim, dim, TextureFormat.ARGB32, false);
		m_converted3DLut.SetPixels (newC);
		m_converted3DLut.Apply ();
	}

	/// <summary>
	/// Packs the threshold with a factor: 1 for HDR, otherwise 1/(1-thresh). For example, 0.5 gives
	/// 2, and a threshold of 1 divides by zero.
	/// </summary>
	void BrightFilter (float thresh, RenderTexture from, RenderTexture to) {
		if (m_doHdr) {
			m_brightpassMaterial.SetVector ("threshhold", new Vector4(thresh, 1.0f, 0.0f, 0.0f) );
		}
		else {
			m_brightpassMaterial.SetVector ("threshhold", new Vector4(thresh, 1.0f / (1.0f - thresh), 0.0f, 0.0f) );		
		}
		
		Graphics.Blit (from, to, m_brightpassMaterial);
	}

	RenderTexture PrepareSAO (RenderTexture source)
	{
		Matrix4x4 P = camera.projectionMatrix;
		Matrix4x4 invP = P.inverse;

		float width = source.width;
		float height = source.height;

		// The first two terms scale pixel coordinates by the projection's x and y focal entries.
		// For a 1920-wide target with P[0] equal to 1, the first term is about -0.00104.
		Vector4 projInfo = new Vector4(
			-2.0f / (width*P[0]),
			-2.0f / (height*P[5]),
			((1.0f - P[2]) / P[0]),
			((1.0f + P[6]) / P[5]));

		m_AOMaterial.SetVector("_ProjInfo", projInfo); // used for unprojection
		m_AOMaterial.SetMatrix("_ProjectionInv", invP); // only used for reconstructCSPosition()

		m_AOMaterial.SetTexture ("_Rand", m_SAOrand);
		m_AOMaterial.SetFloat("_Radius", m_SAOradius);
		m_AOMaterial.SetFloat("_Radius2", m_SAOradius*m_SAOradius);
		m_AOMaterial.SetFloat("_Intensity", m_SAOintensity);
		m_AOMaterial.SetFloat("_BlurFilterDistance", m_SAOblurFilterDistance);
		m_AOMaterial.SetFloat("_DepthCutoff", m_SAOdepthCutoff);
		
		int rtW = source.width;
		int rtH = source.height;

		// The first AO target is downsampled, so a shift of 1 on 1920x1080 gives 960x540. The
		// caller owns the texture returned at the end and must release it.
		RenderTexture aoRT1 = RenderTexture.GetTemporary (rtW>>m_SAOdownsample, rtH>>m_SAOdownsample);

		Graphics.Blit (source, aoRT1, m_AOMaterial, 0);
		
		// ping pong to get AO blurred properly
		for (int i = 0; i < m_SAOblurIterations; ++i) {
			m_AOMaterial.SetVector ("_Axis", new Vector2(1.0f,0.0f));

			RenderTexture aoRT2 = RenderTexture.GetTemporary (rtW, rtH);
			Graphics.Blit (aoRT1, aoRT2, m_AOMaterial, 1);
			RenderTexture.ReleaseTemporary (aoRT1);

			m_AOMaterial.SetVector ("_Axis", new Vector2(0.0f,1.0f));

			aoRT1 = RenderTexture.GetTemporary (rtW, rtH);
			Graphics.Blit (aoRT2, aoRT1, m_AOMaterial, 1);
			RenderTexture.ReleaseTemporary (aoRT2);
		}
		return aoRT1;
	}

	/// <summary>
	/// Unity calls this after the camera renders and before its image effects, so the highlight
	/// flag is ready when PostFx runs.
	/// </summary>
	void OnPostRender()
	{
		if (m_highlightingEffectScript != (HighlightingEffect)null)
		{
			m_stuffToHighlight = m_highlightingEffectScript.PrepareHighlightTex();
		}
		else
		{
			m_stuffToHighlight = false;
		}
	}

	/// <summary>
	/// Builds vectors from the camera position to the four far-plane corners, in world orientation.
	/// Each near-plane corner direction is normalized and scaled by the top-left corner's distance
	/// times far/near, and that length is returned. For example, near 0.3, far 1000 and a corner
	/// distance of 0.35 give about 1166.7. Rows hold top-left, top-right, bottom-left and
	/// bottom-right.
	/// </summary>
	public static float GenerateWorldSpaceFrustumCorners(Camera cam, out Matrix4x4 worldSpaceFrustumCorners)
	{
		float camNear = cam.nearClipPlane;
		float camFar = cam.farClipPlane;
        float camFovDeg = cam.fieldOfView;
        float camAspect = cam.aspect;

        worldSpaceFrustumCorners = Matrix4x4.identity;
        float fovWHalf = camFovDeg * 0.5f;
        
        Vector3 toRight = cam.transform.right * camNear * Mathf.Tan (fovWHalf * Mathf.Deg2Rad) * camAspect;
        Vector3 toTop = cam.transform.up * camNear * Mathf.Tan (fovWHalf * Mathf.Deg2Rad);
                
        Vector3 topLeft = (cam.transform.forward * camNear - toRight + toTop);
        float camScale = topLeft.magnitude * camFar/camNear;
           
        topLeft.Normalize();
        topLeft *= camScale;
        
        Vector3 topRight = (cam.transform.forward * camNear + toRight + toTop);
        topRight.Normalize();
        topRight *= camScale;
        
        Vector3 bottomRight = (cam.transform.forward * camNear + toRight - toTop);
        bottomRight.Normalize();
        bottomRight *= camScale;
        
        Vector3 bottomLeft = (cam.transform.forward * camNear - toRight - toTop);
        bottomLeft.Normalize();
        bottomLeft *= camScale;
        
        worldSpaceFrustumCorners.SetRow (0, topLeft);
        worldSpaceFrustumCorners.SetRow (1, topRight);
        worldSpaceFrustumCorners.SetRow (2, bottomLeft);
        worldSpaceFrustumCorners.SetRow (3, bottomRight);

		return camScale;
	}

	/// <summary>
	/// Publishes the fog parameters as globals. _StartDistance packs (1/start, 1 - start, start),
	/// so a start of 200 gives (0.005, -199, 200). _Y packs the height and 1/heightScale, where a
	/// scale of 100 gives 0.01, and global density is scaled by 0.01.
	/// </summary>
	private void SetFogVars() {
		Shader.SetGlobalMatrix ("_Camera2World", camera.cameraToWorldMatrix);
		float apFSA = 1.0f;

		Shader.SetGlobalVector("_StartDistance", new Vector4(
				1.0f / m_startDistance,
				apFSA - m_startDistance,
				m_startDistance
				));


		Vector4 y = new Vector4(m_height, 1.0f / m_heightScale, 0.0f, 0.0f);
		Shader.SetGlobalVector ("_Y", y);

		Shader.SetGlobalFloat("_GlobalDensity", m_globalDensity*0.01f);
		Shader.SetGlobalFloat ("_HeightFogDensity", m_heightFogDensity);

		Shader.SetGlobalColor ("_FogColor", m_globalFogColor );
		Shader.SetGlobalColor ("_HeightFogColor", m_heightFogColor );

		Shader.SetGlobalVector("_CameraWS", camera.transform.position);
		
		// Directional lights are searched only until one is found. If none exists, _SunDir and
		// _SunColor keep whatever values they already had.
		if (m_sun == null) {
			Light[] lights = Light.GetLights(LightType.Directional, 0);
			if (lights.Length > 0) {
				m_sun = lights[0];
			}
		}
		
		if (m_sun != null) {
			// Negating the forward vector gives the direction toward the light.
			Shader.SetGlobalVector("_SunDir", -m_sun.transform.forward);
			Shader.SetGlobalColor ("_SunColor", m_sun.color);
		}

		Shader.SetGlobalColor ("_OutscatteringAmount", m_outscatteringAmount);
		Shader.SetGlobalColor ("_InscatteringAmount", m_inscatteringAmount);
	}

	private void PostFogDraw() {
		bool fogOn = (m_fogMode == CombinedPostFx.FogMode.Scattering);
					
		if (fogOn && !m_customFogOn) {
			Shader.EnableKeyword("CUSTOM_FOG_ON");
			Shader.DisableKeyword("CUSTOM_FOG_OFF");
			m_customFogOn = true;
		} 
		else if (!fogOn && m_customFogOn) {
			Shader.DisableKeyword("CUSTOM_FOG_ON");
			Shader.EnableKeyword("CUSTOM_FOG_OFF");
			m_customFogOn = false;
		}
	}

	/// <summary>
	/// Entry point for the opaque stage, called by CombinedPreFx. Without resources it only copies
	/// the image. Otherwise it sets the fog globals, composites with or without AO, and then syncs
	/// the fog keywords.
	/// </summary>
	public void PreFx(RenderTexture source, RenderTexture destination) {
		if (!CheckResources ())
		{
			Graphics.Blit (source, destination);
			return;
		}

		if (useSAO) {
			RenderTexture aoRT = PrepareSAO (source);
			m_postFxMaterial.SetTexture ("_AOTex", aoRT);
			
			SetFogVars();

			int pass = (int)ShaderPass.PreFx;
			Graphics.Blit (source, destination, m_postFxMaterial, pass); 

			// Released only after the blit that samples it through _AOTex.
			RenderTexture.ReleaseTemporary (aoRT);
		}
		else {
			SetFogVars();

			int pass = (int)ShaderPass.PreFxNoAO;
			Graphics.Blit (source, destination, m_postFxMaterial, pass); 
		}

		PostFogDraw();
	}

	void PostFx (RenderTexture source, RenderTexture destination)
	{
		if (!CheckResources ())
		{
			Graphics.Blit (source, destination);
			return;
		}

		RenderTexture secondHighlightRT = null;
		RenderTexture thirdHighlightRT = null;
		
		// prepare 3D LUT

		if (m_converted3DLut == (Texture)null) {
			if (m_clutTex2D != (Texture2D)null) {
					Convert (m_clutTex2D);
					if (m_converted3DLut == (Texture)null) {
						SetIdentityLut();
					}
			}  
			else {
				SetIdentityLut();
			}
		}

		// HDR bloom

		m_doHdr = false; 
		RenderTextureFormat bloomRTFormat = m_doHdr ? RenderTextureFormat.ARGBHalf : RenderTextureFormat.Default;

		// Bloom runs at quarter resolution after a half and then a quarter downsample; 1920x1080
		// becomes 960x540 and then 480x270.
		RenderTexture firstDownsampleRT = RenderTexture.GetTemporary(source.width/2, source.height/2, 0, bloomRTFormat);
		RenderTexture secondDownsampleRT = RenderTexture.GetTemporary(source.width/4, source.height/4, 0, bloomRTFormat);
		RenderTexture brightPassRT = RenderTexture.GetTemporary(source.width/4, source.height/4, 0, bloomRTFormat); 
		RenderTexture centerBlurRT = RenderTexture.GetTemporary(source.width/4, source.height/4, 0, bloomRTFormat); 

		float aspectRatio = ( 1.0f * source.width ) / ( 1.0f * source.height );
		float targetBlurRadius = 0.001953125f;

		Graphics.Blit(source, firstDownsampleRT, m_downsizeMaterial); 
		Graphics.Blit(firstDownsampleRT, secondDownsampleRT, m_downsizeMaterial);
		
		RenderTexture.ReleaseTemporary(firstDownsampleRT);

		BrightFilter (m_bloomThreshhold, secondDownsampleRT, brightPassRT);
		// DiscardContents tells the GPU the old contents are not needed before the texture is
		// rendered into again.
		secondDownsampleRT.DiscardContents();

		if (m_bloomBlurIterations < 1) {
			m_bloomBlurIterations = 1;
		}

		// Ping-pongs through centerBlurRT. The first vertical pass reads the bright pass, later
		// passes read the previous result, and secondDownsampleRT ends up holding the bloom. With
		// a spread of 1.5, iterations 0, 1 and 2 use 1.5, 2.25 and 3.0 times 1/512.
		for (int blurOuterIteration = 0 ; blurOuterIteration < m_bloomBlurIterations ; ++blurOuterIteration ) {
			float spreadForPassA = (1.0f + (blurOuterIteration*0.5f) ) * m_sepBlurSpread;
			
			m_separableBlurMaterial.SetVector("offsets", new Vector4(0.0f, spreadForPassA * targetBlurRadius, 0.0f, 0.0f));
			
			RenderTexture srcBlurRT = blurOuterIteration == 0 ? brightPassRT : secondDownsampleRT;
			Graphics.Blit (srcBlurRT, centerBlurRT, m_separableBlurMaterial);
			srcBlurRT.DiscardContents();
			
			// Dividing the horizontal offset by the aspect ratio keeps the blur round on screen;
			// at 16:9 the offset shrinks by about 1.78.
			m_separableBlurMaterial.SetVector("offsets", new Vector4(spreadForPassA / aspectRatio * targetBlurRadius, 0.0f, 0.0f, 0.0f));
			Graphics.Blit (centerBlurRT, secondDownsampleRT, m_separableBlurMaterial);
			centerBlurRT.DiscardContents();
		}

		m_postFxMaterial.SetTexture ("_BloomTex", secondDownsampleRT);
		m_postFxMaterial.SetFloat ("_BloomIntensity", m_bloomIntensity);

		// highlighting: cement the previously prepared highlighting textures or make sure we do not use them in the frame's post fx steps
		
		if (m_stuffToHighlight)
		{
			secondHighlightRT = m_highlightingEffectScript.GetHighlightTex();
			thirdHighlightRT = m_highlightingEffectScript.PrepareBlurTex(source);
		}
		else
		{
			// With nothing to highlight, 4x4 placeholders keep both highlight samplers bound while
			// _HighlightingOff is 1. They are released after the composition.
			secondHighlightRT = RenderTexture.GetTemporary(4, 4, 0, RenderTextureFormat.ARGB32);
			thirdHighlightRT = RenderTexture.GetTemporary(4, 4, 0, RenderTextureFormat.ARGB32);
		}

		m_postFxMaterial.SetTexture ("_HighlightTex", secondHighlightRT);
		m_postFxMaterial.SetTexture ("_HighlightBlurTex", thirdHighlightRT);
		m_postFxMaterial.SetFloat ("_HighlightingOff", m_stuffToHighlight ? 0.0f : 1.0f);
		
		// color correction and vignetting, say we :)

		m_postFxMaterial.SetFloat ("_VignetteIntensity", m_vignetteIntensity);
		
		int tgtRadius = m_converted3DLut.width;
		m_converted3DLut.wrapMode = TextureWrapMode.Clamp;
		// The scale and offset map 0..1 onto texel centers. For 16 texels, the scale is 0.9375 and
		// the offset 0.03125, so input 0 reads at 0.03125 and input 1 at 0.96875. Clamp mode keeps
		// edge colors from wrapping.
		m_postFxMaterial.SetFloat ("_ClutScale", (tgtRadius-1) / (1.0f*tgtRadius));
        m_postFxMaterial.SetFloat ("_ClutOffset", 1.0f / (2.0f*tgtRadius));
		m_postFxMaterial.SetTexture ("_ClutTex", m_converted3DLut);

		// FXAA, depending on color space linear / gamma

		m_postFxMaterial.SetFloat ("_EdgeThresholdMin", m_FXAAedgeThresholdMin );
        m_postFxMaterial.SetFloat ("_EdgeThreshold", m_FXAAedgeThreshold);
        m_postFxMaterial.SetFloat ("_EdgeSharpness", m_FXAAedgeSharpness );
		  
		// exec. of composition pass 
		int colSpaceId = (QualitySettings.activeColorSpace == ColorSpace.Linear ? (int)ShaderPass.PostFxEverythingLinear : (int)ShaderPass.PostFxEverythingGamma);
		Graphics.Blit (source, destination, m_postFxMaterial, colSpaceId);
		
		// cleanup
		
		if (m_stuffToHighlight) {
			m_highlightingEffectScript.CleanupHighlightRTs();
		}
		else {
			RenderTexture.ReleaseTemporary(secondHighlightRT);
			RenderTexture.ReleaseTemporary(thirdHighlightRT);
		}

		RenderTexture.ReleaseTemporary(secondDownsampleRT);
		RenderTexture.ReleaseTemporary(brightPassRT);
		RenderTexture.ReleaseTemporary(centerBlurRT);
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		PostFx (source, destination);
	}
}
