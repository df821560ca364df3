/*
 * StepFlexibility numbers effect steps 0 to 8, and StepFlexivityHex gives the same-named step the
 * bit 1 << n. RendererOccluders and TierOccluders relate the same way for culling groups 10 to 12.
 */
namespace ExtendedQualitySettings
{
	public enum StepFlexibility : int
	{
		SSAO = 0,
		Bloom = 1,
		AntiAlias = 2,
		Fog = 3,
		Vignette = 4,
		ColourCorrect = 5,
		ColourCorrectLUT = 6,
		ColourCorrectCurves = 7,
		DepthOfField = 8,
		/// <summary>
		/// Max is 9, one past DepthOfField, so it equals the number of steps.
		/// </summary>
		Max
	}

	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum StepFlexivityHex
	{
		SSAO = 1 << 0,
		Bloom = 1 << 1,
		AntiAlias = 1 << 2,
		Fog = 1 << 3,
		Vignette = 1 << 4,
		ColourCorrect = 1 << 5,
		ColourCorrectLUT = 1 << 6,
		ColourCorrectCurves = 1 << 7,
		DepthOfField = 1 << 8,
	}


	public enum RendererOccluders : int
	{
		CullingGroup0 = 10,
		CullingGroup1,
		CullingGroup2,
	}

	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum TierOccluders
	{
		/// <summary>
		/// 1 &lt;&lt; 10, 2 &lt;&lt; 10 and 4 &lt;&lt; 10 are bits 10, 11 and 12, matching the
		/// RendererOccluders values 10, 11 and 12.
		/// </summary>
		CullingGroup0 = 1 << 10,
		CullingGroup1 = 2 << 10,
		CullingGroup2 = 4 << 10,
	}
}
