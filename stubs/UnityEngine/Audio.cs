// Stand-in for the engine (UnityEngine): audio sources, clips, the listener and the audio settings. No sound
// is made; a playing source counts as playing for its clip's length (or until stopped when it loops).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum AudioSpeakerMode { Raw = 0, Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_Started;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        private static float Now { get { return Time.realtimeSinceStartup; } }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || clip == null) return false;
                if (loop) return true;
                if ((Now - m_Started) * Math.Abs(pitch) < clip.length) return true;
                m_Playing = false;
                return false;
            }
        }

        public float time
        {
            get
            {
                if (!isPlaying || clip.length <= 0f) return 0f;
                float t = (Now - m_Started) * Math.Abs(pitch);
                return loop ? t % clip.length : t;
            }
            set { m_Started = Now - value / (pitch == 0f ? 1f : Math.Abs(pitch)); }
        }

        public void Play() { m_Playing = true; m_Started = Now; }
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_Playing = false; }

        /// <summary>Silence: no sound is made.</summary>
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
    }

    public class AudioListener : Behaviour { }

    public static class AudioSettings
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();

        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
        public static int outputSampleRate { get; set; } = 44100;

        /// <summary>Seconds of the audio clock, which runs from start-up.</summary>
        public static double dspTime { get { return s_Clock.Elapsed.TotalSeconds; } }
    }
}
