/*
 * Serializable distance settings: a far clip plane (default 5000) and three culling-group
 * distances defaulting to 125, 250 and 500.
 */
using System;

namespace ExtendedQualitySettings
{
	[Serializable]
	public class ClipPlanes
	{
		[UnityEngine.Range(0f, 5000f)]
		public float farClipPlane = 5000f;

		[UnityEngine.Range(0f, 1000f)]
		public float cullingGroup0 = 125f;

		[UnityEngine.Range(0f, 1000f)]
		public float cullingGroup1 = 250f;

		[UnityEngine.Range(0f, 1000f)]
		public float cullingGroup2 = 500f;
	}
}
