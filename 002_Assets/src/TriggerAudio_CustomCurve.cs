/*
 * Plays a one-off clip from a new AudioSource added to the triggering object. If the object has a
 * link to an audio group, the source is also registered with that group. Completion is reported
 * once playback stops, and OnDestroy stops the source, unregisters it and removes it.
 */
using UnityEngine;

public class TriggerAudio_CustomCurve : CustomCurveTriggeredAction
{
	public AudioClip m_AudioClip = null;

	private AudioSource m_AudioSource = null;
	private AudioSourceGroupComponent m_AudioSourceGroup = null;

	public TriggerAudio_CustomCurve()
	{
		
	}
	
	public override void Trigger(MonoBehaviour MonoBehaviourObject, CustomCurve CurveObject, CustomCurve.CustomCurveTriggerVolume TriggerVolumeObject)
	{
		if( m_AudioClip )
		{
			// Each Trigger call adds its own AudioSource, but the field keeps only the latest one,
			// which is the one IsFinished and OnDestroy act on.
			m_AudioSource = MonoBehaviourObject.gameObject.AddComponent<AudioSource>();
			m_AudioSource.clip = m_AudioClip;
			m_AudioSource.volume = 1.0f;
			m_AudioSource.loop = false;
			m_AudioSource.Play();

			AudioSourceGroupLink linkComponent = MonoBehaviourObject.GetComponent<AudioSourceGroupLink>();
			
			if ( linkComponent )
			{
				m_AudioSourceGroup = linkComponent.LinkedComponent;
				
				if (m_AudioSourceGroup)
				{
					m_AudioSourceGroup.AddAudioSource(m_AudioSource);
				}
			}			
		}
		else
		{
			// With no clip there is nothing to wait for, so the action finishes immediately.
			m_Finished = true;
		}
		
		return;
	}
	
	// finished once the clip has stopped playing; without a source, returns m_Finished
	public override bool IsFinished()
	{
		if(m_AudioSource != null )
		{
			return (!m_AudioSource.isPlaying);
		}
		else
		{
			return m_Finished;
		}
	}

	protected void OnDestroy()
	{
		if(m_AudioSource)
		{
			if (m_AudioSource.isPlaying)
			{
				m_AudioSource.Stop();
			}
			if (m_AudioSourceGroup)
			{
				m_AudioSourceGroup.RemoveAudioSource(m_AudioSource);
			}
			Destroy(m_AudioSource);
		}
	}
}
