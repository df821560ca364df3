/*
 * Snaps a DynamicAudioClip's smoothed volume and pitch straight to their current values when
 * triggered, then marks the action finished at once. For any other behaviour it only finishes.
 */
using UnityEngine;

public class SnapValue_CustomCurveVehicleTrigger : CustomCurveTriggeredAction
{
	private bool m_SnapVolume = false;
	private bool m_SnapPitch = false;

	private bool m_Triggered = false;

	public SnapValue_CustomCurveVehicleTrigger()
	{

	}

	public override void Trigger(MonoBehaviour MonoBehaviourObject, CustomCurve CurveObject, CustomCurve.CustomCurveTriggerVolume TriggerVolumeObject)
	{
		if ((MonoBehaviourObject as DynamicAudioClip)!= null)
		{
			DynamicAudioClip dynamicAudioClip = (DynamicAudioClip)MonoBehaviourObject;
				
			dynamicAudioClip.SnapSmoothedVolumeValue();
			dynamicAudioClip.SnapSmoothedPitchValue();
		}

		m_Finished = true;

		return;
	}
}
