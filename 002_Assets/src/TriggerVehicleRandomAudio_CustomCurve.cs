/*
 * Repeats random one-shot clips while the curve's current value stays inside the trigger volume's
 * left-right range. Trigger stores the behaviour, curve and volume and arms a random delay.
 * UpdateTriggerLogic counts that delay down, plays a clip when it runs out and re-arms it. It
 * finishes the action on the first update where the value is outside the range. Volume and pitch
 * come either from random ranges or from the curve evaluated at the current value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TriggerVehicleRandomAudio_CustomCurve : CustomCurveTriggeredAction
{
	[SerializeField] private List<AudioClip> m_AudioClips = new List<AudioClip>();
	[SerializeField] private float m_GainHigh;
	[SerializeField] private float m_GainLow;
	[SerializeField] private float m_PitchLow;
	[SerializeField] private float m_PitchHigh;
	[SerializeField] private float m_TimeLow;
	[SerializeField] private float m_TimeHigh;
	[SerializeField] private int m_InstanceLimit;
	[SerializeField] private bool m_UseCurveEnvelopeForVolume;
	[SerializeField] private bool m_UseCurveEnvelopeForPitch;
	/// <summary>
	/// Seconds left until the next clip, drawn from m_TimeLow to m_TimeHigh on Trigger and again
	/// after each play attempt.
	/// </summary>
	private float m_Timer;

	CustomCurve.CustomCurveTriggerVolume m_TriggerVolume;
	MonoBehaviour m_MonoObject;
	CustomCurve m_Curve;

	public TriggerVehicleRandomAudio_CustomCurve()
	{
	
	}
	
	public override void Trigger(MonoBehaviour MonoBehaviourObject, CustomCurve CurveObject, CustomCurve.CustomCurveTriggerVolume TriggerVolumeObject)
	{

		m_Timer = UnityEngine.Random.Range(m_TimeLow, m_TimeHigh);
		m_TriggerVolume = TriggerVolumeObject;
		m_MonoObject = MonoBehaviourObject;
		m_Curve = CurveObject;
		
		Debug.Log("TRiggered");
		

	}

	public override void UpdateTriggerLogic()
	{
		// Nothing runs before Trigger has stored a volume, or after the value has left the zone
		// once.
		if(m_Finished || m_TriggerVolume == null)
			return;


		bool bInZone = false;

		// Check for zone
		float left = m_TriggerVolume.GetTriggerLeft();
		float right = m_TriggerVolume.GetTriggerRight();
		float value = m_TriggerVolume.GetCurrentValue();

		// Both bounds are inclusive: with left 0.2 and right 0.6, a value of exactly 0.6 is still
		// in the zone.
		bInZone = (value >= left && value <= right);

		// ok trigger our timer logic
		if(bInZone)
		{
			if(m_Timer > 0.0f)
			{
				m_Timer -= Time.deltaTime;
			}
			else
			{
				Debug.Log("IN THE ZONE: TIMER UP!");

				// Finally, play the audio clip
				if ((m_MonoObject as DynamicAudioClip)!= null)
				{
					DynamicAudioClip dynamicAudioClip = (DynamicAudioClip)m_MonoObject;

					// Determine how many instances are playing currently
					int count = 0;

					// Playing instances are summed across all listed clips, and summing stops once
					// the limit is reached. A limit of zero or less skips counting and lets every
					// play through.
					if(m_InstanceLimit > 0)
					{
						foreach(AudioClip clip in m_AudioClips)
						{
							count += dynamicAudioClip.GetInstanceCount(clip);

							if(count >= m_InstanceLimit)
								break;
						}
					}

					if(m_InstanceLimit <= 0 || count < m_InstanceLimit)
					{
						// ok, remove any null references
						for(int i = 0; i < m_AudioClips.Count; ++i)
						{
							if( m_AudioClips[i] == null )
							{
								m_AudioClips.RemoveAt(i);
								--i;
							}
						}

						if(m_AudioClips.Count > 0)
						{
							int index = UnityEngine.Random.Range(0, m_AudioClips.Count);

							float volume;
							if( m_UseCurveEnvelopeForVolume)
							{
								volume = m_Curve.Evaluate(value);
							}
							else
							{
								volume = UnityEngine.Random.Range(m_GainLow, m_GainHigh);
							}

							float pitch;
							if( m_UseCurveEnvelopeForPitch)
							{
								pitch = m_Curve.Evaluate(value);
							}
							else
							{
								pitch = UnityEngine.Random.Range(m_PitchLow, m_PitchHigh);
							}

							Debug.Log("IN THE ZONE: TRIGGERING WITH " + m_AudioClips[index].name + " VOL: " + volume + " pitch: " + pitch);
							dynamicAudioClip.PlayOneShot(m_AudioClips[index],volume,pitch);
						}
					}
				}


				// The delay is re-armed even when nothing played because of the instance cap, so
				// the next attempt waits a full random interval.
				m_Timer = UnityEngine.Random.Range(m_TimeLow, m_TimeHigh);
			}

		}
		else
		{
			m_Finished = true;
			return;
		}
	}
}
