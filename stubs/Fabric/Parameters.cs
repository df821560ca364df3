// Stand-in for the Fabric audio middleware: the types the game's declarations name (runtime parameters,
// timeline parameters and envelopes) and the volume meter. The game's files only name these types or
// hand audio sources to the meter.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    /// <summary>A runtime parameter that drives component properties.</summary>
    public class RTPParameter
    {
    }

    /// <summary>The runtime-parameter bindings of one component instance.</summary>
    public class RTPManager
    {
    }

    /// <summary>How a runtime parameter's value is applied to a property.</summary>
    public class RTPPropertyAction
    {
    }

    /// <summary>A parameter of a timeline component.</summary>
    public class TimelineParameter
    {
    }

    /// <summary>A timeline parameter's state in one instance.</summary>
    public class Clcb
    {
        public TimelineParameter p;
    }

    /// <summary>Keeps the audio sources it meters, besides those of its components.</summary>
    public class VolumeMeter : MonoBehaviour
    {
        private readonly List<AudioSource> externalSources = new List<AudioSource>();

        public void AddExternalAudioSource(AudioSource source)
        {
            if (!externalSources.Contains(source))
            {
                externalSources.Add(source);
            }
        }

        public void RemoveExternalAudioSource(AudioSource source)
        {
            externalSources.Remove(source);
        }
    }
}

namespace Fabric.TimelineComponent
{
    /// <summary>The curve of a runtime-parameter binding.</summary>
    public class Envelope
    {
    }
}
