/*
 * Groups the per-frame vertex, triangle and texture metrics so SceneDebug can publish and reset
 * all six with one ResetFrameAll call.
 */
using System;
[Serializable]
public class SceneDebugInfo
{
	public SDMetricInt vertsLargest;
	public SDMetricInt vertsTotal;
	public SDMetricInt trisLargest;
	public SDMetricInt trisTotal;
	public SDMetricInt texCountLargest;
	public SDMetricInt texSizeLargest;
	public void ResetFrameAll()
	{
		this.vertsLargest.ResetFrame();
		this.vertsTotal.ResetFrame();
		this.trisLargest.ResetFrame();
		this.trisTotal.ResetFrame();
		this.texCountLargest.ResetFrame();
		this.texSizeLargest.ResetFrame();
	}
}
