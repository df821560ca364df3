/*
 * Configures the attached camera for occlusion rendering. It is disabled, forward-rendered, square
 * with a 90-degree field of view, and clears to solid black. The generator object is excluded from
 * saved scenes, and in play mode it destroys itself at Start.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(Camera))]
[ExecuteInEditMode]
public class OcclusionGenerator : MonoBehaviour
{
	private const int frameWidth = 256;
	private const int frameHeight = 256;
	public const int MAX_MODELS_PER_SECTION = 8192;
	public const int MAX_SECTIONS = 32;	// this is the bitmask amount (uin32)

	[System.NonSerialized]
	public List<OcclusionDataSection> sections;

	public Shader occlusionShader;
	public Shader occlusionTranparencyShader;
	public float farClipPlane = 5000.0f;
	public int modelCountVisableThreshold = 20;

	public static bool renderTransparency = false;

	void Awake()
	{
		// DontSave keeps this generator object out of saved scenes.
		gameObject.hideFlags = HideFlags.DontSave;

		if (camera != null)
		{
			camera.enabled = false;
			camera.renderingPath = RenderingPath.Forward;
			camera.aspect = 1;
			camera.fieldOfView = 90;
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.backgroundColor = Color.black;
			camera.hdr = false;
			camera.nearClipPlane = 0.1f;
			camera.farClipPlane = farClipPlane;
		}
	}

	void Start()
	{
		if (Application.isPlaying)
			GameObject.Destroy (this.gameObject);
	}

	public void AddJob(OcclusionJob job)
	{
	}

}
