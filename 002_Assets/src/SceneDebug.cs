/*
 * Profiles what the scene draws each frame and tints objects by cost. Awake attaches a
 * SceneDebugRender to every GameObject found. Each reporter sends its vertex, triangle and texture
 * figures to AddObjectInfo whenever it is about to render; AddObjectInfo adds them into this
 * frame's accumulators and returns the object's share of a threshold. Update then publishes the
 * accumulators and starts a new frame. Thresholds therefore come from the previous frame's totals
 * or largest values, or from fixedAmount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class SceneDebug : MonoBehaviour
{
	public enum SceneDebugMode
	{
		VertsLargest,
		VertsTotal,
		VertsFixed,
		TrisLargest,
		TrisTotal,
		TrisFixed,
		TexCountLargest,
		TexCountFixed,
		TexSizeLargest,
		TexSizeFixed
	}
	public SceneDebug.SceneDebugMode visualizeMode;
	public bool trackUniqueInfo;
	public SDMetricInt texCountUnique;
	public SDMetricInt texSizeUnique;
	public SceneDebugInfo visibleMetrics;
	private int processFrameIdx;
	public int fixedAmount = 1000;
	/// <summary>
	/// Static map from each texture to the last frame index it was counted in, so each texture is
	/// counted once per frame.
	/// </summary>
	private static Dictionary<UnityEngine.Texture, int> dicTexAddedFrame = new Dictionary<UnityEngine.Texture, int>();
	private void Awake()
	{
		// FindObjectsOfType finds only active objects, so anything inactive at this point gets no
		// reporter.
		GameObject[] gameObjects = (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
		for (int i = 0; i < gameObjects.Length; i++)
		{
			GameObject sceneObject = gameObjects[i];
			SceneDebugRender sceneDebugRender = (SceneDebugRender)sceneObject.AddComponent(typeof(SceneDebugRender));
			sceneDebugRender.Initialize(this);
		}
	}
	public void Update()
	{
		// Publishing here, before the frame renders, means GetLastThresh reads values from the
		// frame just finished.
		this.visibleMetrics.ResetFrameAll();
		this.texCountUnique.ResetFrame();
		this.texSizeUnique.ResetFrame();
		// Advancing the index makes every texture count as unseen again for the new frame.
		this.processFrameIdx++;
	}
	public float AddObjectInfo(int vertCount, int triCount, int texCount, int texSize, List<UnityEngine.Texture> textures)
	{
		int uniqueTexCount = 0;
		int uniqueTexSize = 0;
		this.visibleMetrics.vertsTotal.Accum(vertCount);
		// Largest metrics keep a running maximum in the accumulator rather than a sum.
		if (vertCount > this.visibleMetrics.vertsLargest.GetAccum())
		{
			this.visibleMetrics.vertsLargest.SetAccum(vertCount);
		}
		this.visibleMetrics.trisTotal.Accum(triCount);
		if (triCount > this.visibleMetrics.trisLargest.GetAccum())
		{
			this.visibleMetrics.trisLargest.SetAccum(triCount);
		}
		if (this.trackUniqueInfo && textures != null)
		{
			foreach (UnityEngine.Texture texture in textures)
			{
				bool isNewThisFrame = false;
				// A texture counts when its stored frame differs from the current one. The entry
				// is then stamped with this frame, so later objects sharing the texture add
				// nothing.
				if (SceneDebug.dicTexAddedFrame.ContainsKey(texture))
				{
					isNewThisFrame = (SceneDebug.dicTexAddedFrame[texture] != this.processFrameIdx);
					SceneDebug.dicTexAddedFrame[texture] = this.processFrameIdx;
				}
				else
				{
					SceneDebug.dicTexAddedFrame.Add(texture, this.processFrameIdx);
					isNewThisFrame = true;
				}
				if (isNewThisFrame)
				{
					uniqueTexCount++;
					// Size is width times height in texels, so a 512 by 512 texture adds 262144.
					uniqueTexSize += texture.width * texture.height;
				}
			}
			this.texCountUnique.Accum(uniqueTexCount);
			this.texSizeUnique.Accum(uniqueTexSize);
		}
		if (texCount > this.visibleMetrics.texCountLargest.GetAccum())
		{
			this.visibleMetrics.texCountLargest.SetAccum(texCount);
		}
		if (texSize > this.visibleMetrics.texSizeLargest.GetAccum())
		{
			this.visibleMetrics.texSizeLargest.SetAccum(texSize);
		}
		switch (this.visualizeMode)
		{
		case SceneDebug.SceneDebugMode.VertsLargest:
		case SceneDebug.SceneDebugMode.VertsTotal:
		case SceneDebug.SceneDebugMode.VertsFixed:
			// Ratio of this object's figure to the threshold: in VertsLargest, 2500 vertices
			// against last frame's largest of 5000 gives 0.5.
			return (float)(vertCount / this.GetLastThresh());
		case SceneDebug.SceneDebugMode.TrisLargest:
		case SceneDebug.SceneDebugMode.TrisTotal:
		case SceneDebug.SceneDebugMode.TrisFixed:
			return (float)(triCount / this.GetLastThresh());
		case SceneDebug.SceneDebugMode.TexCountLargest:
		case SceneDebug.SceneDebugMode.TexCountFixed:
			return (float)(texCount / this.GetLastThresh());
		case SceneDebug.SceneDebugMode.TexSizeLargest:
		case SceneDebug.SceneDebugMode.TexSizeFixed:
			return (float)(texSize / this.GetLastThresh());
		default:
			return 0f;
		}
	}
	/// <summary>
	/// Largest and Total modes read last frame's published values. Fixed modes use fixedAmount,
	/// 1000 by default. Anything else returns 1.
	/// </summary>
	public double GetLastThresh()
	{
		switch (this.visualizeMode)
		{
		case SceneDebug.SceneDebugMode.VertsLargest:
			return (double)this.visibleMetrics.vertsLargest.value;
		case SceneDebug.SceneDebugMode.VertsTotal:
			return (double)this.visibleMetrics.vertsTotal.value;
		case SceneDebug.SceneDebugMode.VertsFixed:
			return (double)this.fixedAmount;
		case SceneDebug.SceneDebugMode.TrisLargest:
			return (double)this.visibleMetrics.trisLargest.value;
		case SceneDebug.SceneDebugMode.TrisTotal:
			return (double)this.visibleMetrics.trisTotal.value;
		case SceneDebug.SceneDebugMode.TrisFixed:
			return (double)this.fixedAmount;
		case SceneDebug.SceneDebugMode.TexCountLargest:
			return (double)this.visibleMetrics.texCountLargest.value;
		case SceneDebug.SceneDebugMode.TexCountFixed:
			return (double)this.fixedAmount;
		case SceneDebug.SceneDebugMode.TexSizeLargest:
			return (double)this.visibleMetrics.texSizeLargest.value;
		case SceneDebug.SceneDebugMode.TexSizeFixed:
			return (double)this.fixedAmount;
		default:
			return 1.0;
		}
	}
}
