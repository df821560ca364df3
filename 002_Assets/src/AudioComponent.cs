// Stand-in for the Fabric audio middleware: AudioComponent, the leaf that plays a clip. Each instance gets
// an engine AudioSource on a child object (the engine's stand-in makes no sound), so the game can read
// the source's time and clip; the instance's state follows play, pause and stop. The game's files name it
// without the Fabric namespace, like the Fabric instance classes they declare themselves
// (AudioComponentInstance...), so it stands here beside them and leaves the build with them.
using Fabric;
using UnityEngine;

public class AudioComponent : FabricComponent
{
    public AudioClip _audioClip;
    public bool _loop;
    public bool clipIs3D;

    public AudioClip AudioClip { get { return _audioClip; } set { _audioClip = value; } }

    public bool Loop { get { return _loop; } set { _loop = value; } }

    public virtual void SetAudioClip(AudioClip audioClip)
    {
        _audioClip = audioClip;
    }

    protected override ComponentInstance NewInstance()
    {
        AudioComponentInstance instance = new AudioComponentInstance();
        InitBaseInstance(instance);
        return instance;
    }

    internal override void PlayInternal(ComponentInstance zInstance, float target, float curve, bool dontPlayComponents)
    {
        base.PlayInternal(zInstance, target, curve, dontPlayComponents);
        AudioComponentInstance instance = zInstance as AudioComponentInstance;
        if (instance == null)
        {
            return;
        }
        if (instance._audioSource == null)
        {
            GameObject holder = new GameObject(name + "_AudioSource");
            holder.transform.parent = transform;
            instance._audioSource = holder.AddComponent<AudioSource>();
        }
        instance._audioSource.clip = _audioClip;
        instance._audioSource.loop = _loop;
        instance._audioSource.volume = _volume;
        instance._audioSource.pitch = _pitch;
        instance._audioSource.Play();
        instance._dspTimeTriggered = AudioSettings.dspTime;
        instance._currentState = ComponentState.Playing;
    }

    internal override void StopInternal(ComponentInstance zInstance, bool stopNow, float target, float curve, double pauseTime = 0.0)
    {
        base.StopInternal(zInstance, stopNow, target, curve, pauseTime);
        AudioComponentInstance instance = zInstance as AudioComponentInstance;
        if (instance != null)
        {
            StopAudioComponent(instance);
        }
    }

    public override void Pause(ComponentInstance zInstance, bool pause)
    {
        base.Pause(zInstance, pause);
        foreach (ComponentInstance each in zInstance == null ? currentInstances.ToArray() : new[] { zInstance })
        {
            AudioComponentInstance instance = each as AudioComponentInstance;
            if (instance != null && instance._currentState != ComponentState.Stopped)
            {
                instance._currentState = pause ? ComponentState.Paused : ComponentState.Playing;
            }
        }
    }

    protected virtual void StopAudioComponent(AudioComponentInstance zInstance)
    {
        if (zInstance._audioSource != null)
        {
            zInstance._audioSource.Stop();
        }
        zInstance._currentState = ComponentState.Stopped;
        zInstance._componentStatus = ComponentStatus.Stopped;
    }
}
