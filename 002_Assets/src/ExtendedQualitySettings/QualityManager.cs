using UnityEngine;

namespace ExtendedQualitySettings
{
	/// <summary>
	/// What the current quality level allows. Dynamic lights are allowed where the level lights any pixel
	/// lights at all.
	/// </summary>
	public static class QualityManager
	{
		public static bool AreLightsAllowed()
		{
			return QualitySettings.pixelLightCount > 0;
		}
	}
}
