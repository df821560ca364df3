#region Using

using UnityEngine;

using System.Collections.Generic;

using Fabric;

#endregion Using

/// <summary>
/// The core concept of an Audio Group system is to allow all AudioSource components in a group to be affected by a
/// mixer without it having the overhead of Audio Mixer Groups and their pointlessly massive memory foot print per
/// instance.
/// 
/// The component basically manipulates the group audio volume to be a multiplier of the master volume.
/// This allows arbitrary global mixing of an entire group of AudioSource components.
/// </summary>

public class AudioSourceGroupComponent : FabricComponent
{
	// Update all the audio source's volumes this frame if the combined group volume differs from the last update.
	protected void UpdateAudioSourceVolumes()
	{
		// Group volume is the Fabric component volume times the master volume, e.g. 0.5 * 0.8
		// gives 0.4 for every source in the group.
		float new_fabric_volume = nonInstanceUpdateContext._volume * GetMasterVolume();
		if (fabricVolume != new_fabric_volume)
		{
		    this.fabricVolume = new_fabric_volume;

		    // Each source's volume is rebuilt from its unmixed volume, so repeated updates never
		    // compound the multiplier.
		    foreach (AudioSourceMixer mixer in audioSourceMixers.Values)
		    {
		        if (mixer != null && mixer.m_Source != null)
		        {
		            // A destroyed source drops out here but stays in the dictionary until
		            // RemoveAudioSource is called for it.
		            mixer.m_Source.volume = mixer.m_VolumeUnmixed * this.fabricVolume;
		        }
		    }
		}
	}

    public void AddAudioSources(GameObject Parent)
    {
        AudioSource[] sources = Parent.GetComponentsInChildren<AudioSource>(true);

        foreach(AudioSource source in sources)
        {
            AddAudioSource(source);
        }
    }

    public void AddAudioSource(AudioSource source)
    {
        // Adding a source twice is ignored, so its unmixed volume is captured only once and is
        // never re-read after mixing.
        if (!this.audioSourceMixers.ContainsKey(source))
        {
            AudioSourceMixer mixer = new AudioSourceMixer();
            mixer.m_Source = source;
            mixer.m_VolumeUnmixed = source.volume;
            // Mixing applies at once so the source is heard at group volume before the next
            // update.
            source.volume *= this.nonInstanceUpdateContext._volume * GetMasterVolume();
            audioSourceMixers.Add(source, mixer);

            if(this.volumeMeters != null)
            {
                for(int volume_meter_index = 0; volume_meter_index < this.volumeMeters.Length; ++volume_meter_index)
                {
                    this.volumeMeters[volume_meter_index].AddExternalAudioSource(source);
                }
            }
        }
    }

    public void RemoveAudioSources(GameObject Parent)
    {
        AudioSource[] sources = Parent.GetComponentsInChildren<AudioSource>(true);
        foreach(AudioSource source in sources)
        {
            RemoveAudioSource(source);
        }
    }

    public void RemoveAudioSource(AudioSource source)
    {
        // The source keeps whatever mixed volume it last had; nothing restores its unmixed volume.
        this.audioSourceMixers.Remove(source);

        if (this.volumeMeters != null)
        {
            for(int volume_meter_index = 0; volume_meter_index < this.volumeMeters.Length; ++volume_meter_index)
            {
                this.volumeMeters[volume_meter_index].RemoveExternalAudioSource(source);
            }
        }
    }

    /// <summary>
    /// Callers set the unmixed volume here rather than on the source, which would otherwise be
    /// overwritten at the next volume change.
    /// </summary>
    public void SetAudioSourceVolume(AudioSource source, float volume)
    {
        AudioSourceMixer mixer;
        if (audioSourceMixers.TryGetValue(source, out mixer))
        {
            // Sources that are not in the group are left untouched.
            source.volume = (this.nonInstanceUpdateContext._volume * GetMasterVolume() * volume);
            if (mixer != null)
            {
                mixer.m_VolumeUnmixed = volume;
            }
        }
    }

    public float GetAudioSourceVolumeUnmixed(AudioSource source)
    {
        AudioSourceMixer mixer;
        if (audioSourceMixers.TryGetValue(source, out mixer))
        {
            if (mixer != null)
            {
                return mixer.m_VolumeUnmixed;
            }
        }

        // Unknown sources report zero.
        return 0.0f;
    }

    public void EnableVolumeMetering()
    {
        if (this.volumeMeters == null)
        {
            // Meters are looked up once; later calls reuse the cached array even when it is empty.
            this.volumeMeters = GameObjectExtensions.GetComponentsInParents<VolumeMeter>(base.gameObject);
        }

        if (this.volumeMeters != null && this.volumeMeters.Length > 0)
        {
            foreach (AudioSource source in this.audioSourceMixers.Keys)
            {
                for (int volume_meter_index = 0; volume_meter_index < this.volumeMeters.Length; ++volume_meter_index)
                {
                    this.volumeMeters[volume_meter_index].AddExternalAudioSource(source);
                }
            }
        }
    }

    public override bool IsPlaying(ComponentInstance instance)
    {
        // Playing state comes from the grouped sources, not from the instance passed in.
        return IsComponentActive();
    }

    public override bool IsComponentActive()
    {
        foreach (AudioSource source in audioSourceMixers.Keys)
        {
            if (source != null && source.isPlaying)
            {
                return true;
            }
        }

        return false;
    }

    public override bool UpdateInternal(UpdateContext updateContext)
    {
        profiler.Begin();

        bool oldIsComponentStateActive = _isComponentActive;

        _isComponentActive = IsComponentActive();

        UpdateProperties(updateContext);

        // Leaving the active state resets the shared update context, which also resets the group
        // volume it carries.
        if(!_isComponentActive && oldIsComponentStateActive)
        {
            this.nonInstanceUpdateContext.Reset();
        }

        oldIsComponentStateActive = _isComponentActive;

        // Volumes are applied after properties update so that this frame's group volume is used.
        UpdateAudioSourceVolumes();

        profiler.End();

        return _isComponentActive;
    }

    protected override void OnInitialise(bool missingOnly = false)
    {
        base.OnInitialise(missingOnly);
    }

    protected class AudioSourceMixer
    {
        /// <summary>
        /// The audio source we are controlling the volume of
        /// </summary>
        public AudioSource m_Source;
        /// <summary>
        /// The volume of the source, pre-Mixing with group volume multipliers. 
        /// When the final mixer is applied - this is the volume that has to be set on the source.
        /// </summary>
        public float m_VolumeUnmixed;
    };

    protected VolumeMeter[] volumeMeters;
    protected Dictionary<AudioSource, AudioSourceMixer> audioSourceMixers = new Dictionary<AudioSource, AudioSourceMixer>();

    protected float fabricVolume = 1.0f;
}
