/*
 * Groups one quality level's rendering choices into a serializable object: clip distances, culling
 * layer mask, rendering path, HDR flag, terrain settings, multipliers and post processors. Copy
 * assigns each instance field from another context.
 */
using System;
using ExtendedQualitySettings;
using UnityEngine;

namespace ExtendedQualitySettings
{
	[Serializable]
	public class QualityContext
	{
		public const CullingLayers allCullingLayers = CullingLayers.Everything;

		[HideInInspector]
		public PostProcessors postProcessors;

		[HideInInspector]
		public TerrainContext terrainSettings = new TerrainContext();

		public ClipPlanes clipPlanes = new ClipPlanes();

		public CullingLayers layerMask = CullingLayers.Everything;

		public RenderingPath renderingPath = RenderingPath.Forward;

		public bool HDR;

		public TerrainContextMultipliers terrainContextMultipliers = new TerrainContextMultipliers();

		/// <summary>
		/// clipPlanes holds a class instance, so after Copy both contexts share one ClipPlanes
		/// object, and a distance changed through either context shows in both.
		/// </summary>
		public void Copy(QualityContext source)
		{
			this.terrainSettings = source.terrainSettings;
			this.clipPlanes = source.clipPlanes;
			this.postProcessors = source.postProcessors;
			this.layerMask = source.layerMask;
			this.renderingPath = source.renderingPath;
			this.HDR = source.HDR;
			this.terrainContextMultipliers = source.terrainContextMultipliers;
		}
	}
}
