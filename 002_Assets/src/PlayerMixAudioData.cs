/*
 * Holds the mix settings that PlayerMixAudioComponent reads, together with the factor and timings
 * of its repeat-play volume decay.
 */
using UnityEngine;

[System.Serializable]
public class PlayerMixAudioData : ScriptableObject
{
    public bool decayVolumeOverTime = false;
    public float volume = 1.5f;
    public float pan = 0.3f;
    public float priority = 0.7f;
    public float maxDistance = 1.0f;

    public float volumeDecayFactor = 0.5f;
    public float volumeDecayDelay = 1.0f;
    public float volumeDecayDuration = 5.0f;
    public float volumeDecayCooldown = 3.0f;
}
