// Stand-in for the engine (UnityEngine): the legacy Animation component, its states and clips, and the
// Animator. Nothing moves any bone; a playing state's time runs with the engine's clock (Time.time), so
// `time`, `normalizedTime` and `IsPlaying` follow the clip's length and wrap mode as the callers expect.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class AnimationEvent
    {
        public float time { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public AnimationState animationState { get; internal set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal Animation m_Owner;
        private float m_Time;
        private float m_Stamp;
        private bool m_Enabled;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_Owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        private WrapMode m_WrapMode;
        public WrapMode wrapMode { get { return m_WrapMode == WrapMode.Default ? m_Owner.wrapMode : m_WrapMode; } set { m_WrapMode = value; } }

        private static float Now { get { return Time.time; } }

        private bool Loops { get { var w = wrapMode; return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever; } }

        /// <summary>Seconds into the clip; runs while the state plays.</summary>
        public float time
        {
            get { Settle(); return m_Enabled ? m_Time + (Now - m_Stamp) * speed : m_Time; }
            set { m_Time = value; m_Stamp = Now; }
        }

        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set { time = value * length; }
        }

        public bool enabled
        {
            get { Settle(); return m_Enabled; }
            set
            {
                if (value == m_Enabled) return;
                if (value) { m_Enabled = true; m_Stamp = Now; }
                else { m_Time = time; m_Enabled = false; }
            }
        }

        /// <summary>A clip that does not loop stops at its end (Once and Default rewind to 0).</summary>
        private void Settle()
        {
            if (!m_Enabled || Loops) return;
            float t = m_Time + (Now - m_Stamp) * speed;
            float l = length;
            if ((speed >= 0f && t >= l) || (speed < 0f && t <= 0f))
            {
                m_Enabled = false;
                m_Time = 0f;
            }
        }

        internal bool Playing { get { return enabled; } }

        internal AnimationState CopyFor(Animation owner)
        {
            var c = (AnimationState)MemberwiseClone();
            c.m_Owner = owner;
            c.m_Mixing = new List<Transform>(m_Mixing);
            return c;
        }

        private List<Transform> m_Mixing = new List<Transform>();
        public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
        /// <summary>
        /// The recursive flag is ignored, and no pose ever uses this list, so mixing transforms
        /// change nothing here; in Unity a recursive mixing transform also takes in its children
        /// and limits which bones the state moves.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive) { if (!m_Mixing.Contains(mix)) m_Mixing.Add(mix); }
        public void RemoveMixingTransform(Transform mix) { m_Mixing.Remove(mix); }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_States = new List<AnimationState>();
        private List<string> m_Queue = new List<string>();

        // A copy made by Instantiate starts with the original's states: it takes its own.
        private List<AnimationState> States
        {
            get
            {
                if (m_States.Count > 0 && m_States[0].m_Owner != this)
                    m_States = m_States.ConvertAll(s => s.CopyFor(this));
                return m_States;
            }
        }

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        public AnimationState this[string name] { get { return Find(name); } }

        private AnimationState Find(string name)
        {
            foreach (var s in States) if (s.name == name) return s;
            return null;
        }

        public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }

        public int GetClipCount() { return States.Count; }

        public void AddClip(AnimationClip clip, string newName)
        {
            var old = Find(newName);
            if (old != null) States.Remove(old);
            States.Add(new AnimationState(this, clip, newName));
        }

        public void RemoveClip(string clipName)
        {
            var s = Find(clipName);
            if (s != null) States.Remove(s);
        }

        public void RemoveClip(AnimationClip clip) { States.RemoveAll(s => s.clip == clip); }

        public AnimationClip GetClip(string name) { var s = Find(name); return s != null ? s.clip : null; }

        private AnimationState Default()
        {
            if (clip == null) return null;
            foreach (var s in States) if (s.clip == clip) return s;
            AddClip(clip, clip.name);
            return Find(clip.name);
        }

        public bool isPlaying { get { foreach (var s in States) if (s.Playing) return true; return false; } }

        public bool IsPlaying(string name) { var s = Find(name); return s != null && s.Playing; }

        public bool Play() { var s = Default(); return s != null && Play(s.name); }

        public bool Play(PlayMode mode) { var s = Default(); return s != null && Play(s.name, mode); }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
        {
            var s = Find(animation);
            if (s == null) return false;
            foreach (var o in States)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.enabled = false;
            s.enabled = false;
            s.time = 0f;
            s.weight = 1f;
            s.enabled = true;
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }

        /// <summary>No blending happens here: the new state plays at once.</summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            var s = Find(animation);
            if (s == null) return;
            if (s.enabled) { foreach (var o in States) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.enabled = false; s.weight = 1f; }
            else Play(animation, mode);
        }

        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }

        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            // fadeLength is ignored: the weight jumps to targetWeight and the state is enabled at
            // once, whereas Unity moves the weight toward targetWeight over fadeLength seconds.
            var s = Find(animation);
            if (s == null) return;
            s.weight = targetWeight;
            s.enabled = true;
        }

        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
        public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }

        /// <summary>PlayNow starts at once; CompleteOthers starts once nothing else plays (or at once when nothing does).</summary>
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            // Returns the named state itself, while Unity plays a duplicate of the state for a
            // queued clip and returns that copy; a CompleteOthers name also waits in the queue
            // until Sample is called with nothing playing, where Unity starts it on its own.
            var s = Find(animation);
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode);
            else { m_Queue.Remove(animation); m_Queue.Add(animation); }
            return s;
        }

        public void Stop() { foreach (var s in States) { s.enabled = false; s.time = 0f; } m_Queue.Clear(); }

        public void Stop(string name)
        {
            var s = Find(name);
            if (s == null) return;
            s.enabled = false;
            s.time = 0f;
        }

        public void Rewind() { foreach (var s in States) s.time = 0f; }
        public void Rewind(string name) { var s = Find(name); if (s != null) s.time = 0f; }

        /// <summary>Nothing is posed; starts a queued state once the others are done.</summary>
        public void Sample()
        {
            if (m_Queue.Count > 0 && !isPlaying)
            {
                string next = m_Queue[0];
                m_Queue.RemoveAt(0);
                Play(next);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal float m_NormalizedTime;
        public int nameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    /// <summary>An animator without a controller: it keeps the state it is told to play and its settings.</summary>
    public class Animator : Behaviour
    {
        private int m_State;
        private float m_StateStart;

        public float speed { get; set; } = 1f;
        public bool logWarnings { get; set; } = true;
        public bool fireEvents { get; set; } = true;

        /// <summary>The CRC-32 of the name, as the engine hashes state names.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return (int)(crc ^ 0xFFFFFFFF);
        }

        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }

        /// <summary>
        /// The layer is ignored and normalizedTime is only stored, not run forward.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) { m_State = stateNameHash; m_StateStart = normalizedTime; }
        public void Play(string stateName) { Play(StringToHash(GetLayerName(0) + "." + stateName), 0, 0f); }

        /// <summary>
        /// normalizedTime stays what Play was given and layerIndex is ignored, while Unity's state
        /// info reports the layer's current state and a time that advances as it plays.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State, m_NormalizedTime = m_StateStart };
        }

        /// <summary>
        /// Always false here, where Unity gives true while a layer is moving between states.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }

        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        /// <summary>
        /// Triggers are only collected; nothing reads them or changes state, whereas in Unity a
        /// trigger can start a transition in the controller.
        /// </summary>
        public void SetTrigger(string name) { m_Triggers.Add(name); }
    }

    public sealed partial class GameObject
    {
        /// <summary>Nothing is posed: there are no bones to move.</summary>
        public void SampleAnimation(AnimationClip clip, float time) { }
    }
}
