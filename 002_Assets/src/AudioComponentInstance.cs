/*
 * Playback state for one audio component instance, adding to the shared instance data its audio
 * sources, a flag for whether the main source came from a pool, trigger time, cached position,
 * current state and pause position.
 */
using Fabric;
using UnityEngine;

public class AudioComponentInstance : ComponentInstance {
  public AudioSource _audioSource = null;
  public bool _audioSourceIsFromPool = false;
  public AudioSource _audioSourcePreCueExitRegion = null;
  public AudioSource _audioSourceCueExitRegion = null;

  public double _dspTimeTriggered = 0.0;
  public Vector3 _cachedPosition;

  public bool _triggerPlayingHandlerOnce = true;

  public ComponentState _currentState = ComponentState.Stopped;

  public int _pauseTimeInSamples = 0;
  public double _pauseTimeInSec = 0.00;
}
