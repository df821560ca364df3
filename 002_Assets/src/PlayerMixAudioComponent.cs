/*
 * Supplies mix values from a PlayerMixAudioData asset and returns 1 for each value when no asset
 * is set. It can also lower the volume of a sound that is played repeatedly in quick succession.
 * OnPlaySound has to be called on each play; it records the time and, after a quiet gap, schedules
 * when the decay starts.
 */
using UnityEngine;

[AddComponentMenu("Fabric/Components/PlayerMixAudioComponent")]
public class PlayerMixAudioComponent : MonoBehaviour
{	
	public PlayerMixAudioData _mixModifiers;
	public bool _treatAllInstancesAsImportant = false;

    private float lastTimePlayed;
    /// <summary>
    /// Time at which the volume starts to fall, set volumeDecayDelay seconds after the first play
    /// that follows a gap of at least volumeDecayCooldown.
    /// </summary>
    private float decayStartTime;

    public void OnPlaySound()
    {
        if (_mixModifiers != null && _mixModifiers.decayVolumeOverTime)
        {
            float timeSinceLastPlayed = Time.time - lastTimePlayed;

            // A negative gap, where Time.time is behind the recorded time, is treated like a long
            // gap and restarts the decay schedule.
            if (timeSinceLastPlayed >= _mixModifiers.volumeDecayCooldown || timeSinceLastPlayed < 0)
            {
                decayStartTime = Time.time + _mixModifiers.volumeDecayDelay;
            }
        }

        lastTimePlayed = Time.time;
    }

    public float volume
    {
        get
        {
            if (_mixModifiers == null)
            {
                return 1.0f;
            }

            
            if (_mixModifiers.decayVolumeOverTime)
            {
                float timeSinceLastPlayed = Time.time - lastTimePlayed;

                // Once plays stop for the cooldown, the full volume returns.
                if (timeSinceLastPlayed >= _mixModifiers.volumeDecayCooldown)
                {
					return _mixModifiers.volume;
                }
                else if (timeSinceLastPlayed < 0)
                {
					return _mixModifiers.volume;
                }
                else
                {
                    // Before decayStartTime this value is negative and clamps t to 0, so the
                    // volume stays full. With the defaults (volume 1.5, factor 0.5, delay 1,
                    // duration 5, cooldown 3), a burst that starts at 10 s begins decaying at 11
                    // s; reading at 13.5 s, with the last play at 12 s, gives t 0.5 and volume
                    // 1.125.
                    float timeSinceDecayStart = Time.time - decayStartTime;
                    float t = Mathf.Clamp01(timeSinceDecayStart / _mixModifiers.volumeDecayDuration);

                    float targetVolume = Mathf.Lerp(_mixModifiers.volume, _mixModifiers.volume * _mixModifiers.volumeDecayFactor, t);

                    return targetVolume;
                }
            }

            return _mixModifiers.volume;
        }
    }

    public float pan
    {
        get
        {
            if (_mixModifiers == null)
            {
                return 1.0f;
            }

            return _mixModifiers.pan;
        }
    }

    public float priority
    {
        get
        {
            if (_mixModifiers == null)
            {
                return 1.0f;
            }

            return _mixModifiers.priority;
        }
    }

    public float maxDistance
    {
        get
        {
            if (_mixModifiers == null)
            {
                return 1.0f;
            }

            return _mixModifiers.maxDistance;
        }
    }
}
