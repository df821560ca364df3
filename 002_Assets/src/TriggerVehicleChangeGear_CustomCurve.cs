/*
 * On trigger, plays one randomly chosen gear-change clip through the triggering DynamicAudioClip,
 * using fixed gain and a random pitch between the low and high bounds, then finishes at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TriggerVehicleChangeGear_CustomCurve : CustomCurveTriggeredAction
{
	[SerializeField] private List<AudioClip> m_GearChangeAudioClip = new List<AudioClip>();
	[SerializeField] private float m_Gain = 1.0f;
	[SerializeField] private float m_PitchLow = 1.0f;
	[SerializeField] private float m_PitchHigh = 1.0f;

	public TriggerVehicleChangeGear_CustomCurve()
	{

	}

	public override void Trigger(MonoBehaviour MonoBehaviourObject, CustomCurve CurveObject, CustomCurve.CustomCurveTriggerVolume TriggerVolumeObject)
	{
		if ((MonoBehaviourObject as DynamicAudioClip)!= null)
		{
			DynamicAudioClip dynamicAudioClip = (DynamicAudioClip)MonoBehaviourObject;

			for(int i = 0; i < m_GearChangeAudioClip.Count; ++i)
			{
				// Null entries are removed from the serialized list itself, and stepping i back
				// stops the element that shifts into slot i from being skipped.
				if( m_GearChangeAudioClip[i] == null )
				{
					m_GearChangeAudioClip.RemoveAt(i);
					--i;
				}
			}

			if(m_GearChangeAudioClip.Count > 0)
			{
				// Integer Random.Range excludes its upper bound, so with three clips the index is
				// 0, 1 or 2.
				int index = UnityEngine.Random.Range(0, m_GearChangeAudioClip.Count);
				dynamicAudioClip.PlayOneShot(m_GearChangeAudioClip[index],m_Gain,UnityEngine.Random.Range(m_PitchLow, m_PitchHigh));
			}
		}

		m_Finished = true;

		return;
	}
}
