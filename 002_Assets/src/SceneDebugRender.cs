/*
 * Per-object reporter added by SceneDebug. At setup it counts its mesh's vertices and triangles
 * and collects textures from its materials. Each time it is about to render, it sends these
 * figures to SceneDebug and keeps the returned ratio. When that ratio changes, it recolours its
 * materials from blue to red.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class SceneDebugRender : MonoBehaviour
{
	private float fThisRatio;
	private float fLastRatio;
	private SceneDebug scrSceneDebug;
	private int vertCount;
	private int triCount;
	private int texCount;
	private int texSize;
	private List<UnityEngine.Texture> listTextures;
	/// <summary>
	/// Material properties checked for textures; textures under other property names are not
	/// counted.
	/// </summary>
	private static string[] listTexProps = new string[]
	{
		"_BackTex",
		"_BumpMap",
		"_BumpSpecMap",
		"_Control",
		"_DecalTex",
		"_Detail",
		"_DownTex",
		"_FrontTex",
		"_GlossMap",
		"_Illum",
		"_LeftTex",
		"_LightMap",
		"_LightTextureB0",
		"_MainTex",
		"_ParallaxMap",
		"_RightTex",
		"_ShadowOffset",
		"_Splat0",
		"_Splat1",
		"_Splat2",
		"_Splat3",
		"_TranslucencyMap",
		"_UpTex",
		"_Tex",
		"_Cube"
	};
	/// <summary>
	/// Static cache from material instance ID to the texture list held when that material was
	/// scanned; the list is shared by reference.
	/// </summary>
	private static Dictionary<int, List<UnityEngine.Texture>> dicMats = new Dictionary<int, List<UnityEngine.Texture>>();
	private void Start()
	{
	}
	private void Update()
	{
		if (base.renderer == null)
		{
			return;
		}
		// Materials are rewritten only when the ratio differs from the one last applied.
		if (this.fLastRatio != this.fThisRatio)
		{
			this.fLastRatio = this.fThisRatio;
			this.ApplyColor();
		}
	}
	public void Initialize(SceneDebug sceneDebug)
	{
		this.scrSceneDebug = sceneDebug;
		if (base.renderer == null)
		{
			return;
		}
		MeshFilter meshFilter = (MeshFilter)base.GetComponent("MeshFilter");
		if (meshFilter != null)
		{
			this.vertCount = meshFilter.mesh.vertexCount;
			// The triangle index array holds three entries per triangle.
			this.triCount = meshFilter.mesh.triangles.Length / 3;
		}
		Material[] materials = base.renderer.materials;
		for (int i = 0; i < materials.Length; i++)
		{
			Material material = materials[i];
			int instanceID = material.GetInstanceID();
			bool isCached = SceneDebugRender.dicMats.ContainsKey(instanceID);
			if (isCached)
			{
				this.listTextures = SceneDebugRender.dicMats[instanceID];
			}
			else
			{
				string[] texProps = SceneDebugRender.listTexProps;
				for (int j = 0; j < texProps.Length; j++)
				{
					string prop = texProps[j];
					if (material.HasProperty(prop))
					{
						UnityEngine.Texture texture = material.GetTexture(prop);
						if (texture != null)
						{
							if (this.listTextures == null)
							{
								this.listTextures = new List<UnityEngine.Texture>();
							}
							if (!this.listTextures.Contains(texture))
							{
								this.listTextures.Add(texture);
							}
						}
					}
				}
				SceneDebugRender.dicMats.Add(instanceID, this.listTextures);
			}
		}
		if (this.listTextures != null)
		{
			// Texture count and texel total come from the collected list, with each texture's size
			// taken as width times height.
			foreach (UnityEngine.Texture tex in this.listTextures)
			{
				this.texCount++;
				this.texSize += tex.width * tex.height;
			}
		}
	}
	public void ApplyColor()
	{
		Material[] materials = base.renderer.materials;
		for (int i = 0; i < materials.Length; i++)
		{
			Material material = materials[i];
			// Color.Lerp clamps the ratio to 0..1, so anything at or above the threshold shows
			// pure red.
			material.color = Color.Lerp(Color.blue, Color.red, this.fThisRatio);
		}
	}
	public void OnWillRenderObject()
	{
		// Called only while the renderer is visible to a camera, so hidden objects keep their last
		// ratio.
		this.fThisRatio = this.scrSceneDebug.AddObjectInfo(this.vertCount, this.triCount, this.texCount, this.texSize, this.listTextures);
	}
}
