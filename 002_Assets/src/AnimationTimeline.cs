/*
 * A ScriptableObject asset that holds a list of animation keyframes, each ordered by start time
 * and then by stored layer. Initialise sorts the keys and sets BaseLayer from the first key. It
 * then sets Duration to the latest end time among base-layer keys, numbers every key by its sorted
 * position and adds each clip to an Animation under that key's generated name. BaseLayer, Duration
 * and the names from GetName only hold useful values after Initialise has run. GetAudioEvent
 * builds an audio event path from m_audioclip.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationTimeline : ScriptableObject
{
    public int Length { get { return m_keys.Length; } }
    public int BaseLayer { get; private set; }
    public float Duration { get; private set; }
    public float AudioStartTime { get { return m_audioStartTime; } }
    public Keyframe this[int a]
    {
        get { return m_keys[a]; }
        set { m_keys[a] = value; }
    }

    /// <summary>
    /// Needs at least one key, because m_keys[0] is read after sorting. The numbering and clip
    /// names are assigned again on every call.
    /// </summary>
    public void Initialise(Animation a = null)
    {
        Array.Sort(m_keys);
        // After sorting, the first key is the earliest one, and among keys at that time it has the
        // lowest stored layer.
        BaseLayer = m_keys[0].Layer;

        float d = 0f;

        // Example: base-layer keys at 0 s lasting 2 s and at 1.5 s lasting 1 s give a Duration of
        // max(2, 2.5) = 2.5 s. Keys on other layers never extend it.
        Keyframe[] keys = Array.FindAll(m_keys, (Keyframe e) => { return e.Layer == BaseLayer; });
        foreach (Keyframe key in keys)
        {
            if ((key.TimeIndex + key.Duration) > d)
            {
                d = key.TimeIndex + key.Duration;
            }
        }

        Duration = d;

        int num = 0;
        foreach (Keyframe key2 in m_keys)
        {
            // Each key's index is its sorted position, so GetName yields a distinct state name per
            // key, for example "Wave0" and "Wave1" for two keys with the same animation name.
            key2.SetIndex(num++);
            // Unity's bool conversion makes this false for a null or destroyed Animation, so the
            // names are still assigned without one.
            if (a)
            {
                if (a[key2.Clip.ToString()] == null)
                {
                    // The clip is registered under GetName(), which is the name the playing
                    // component later uses to look up the AnimationState.
                    a.AddClip(key2.Clip, key2.GetName());
                }
            }
        }
    }

    /// <summary>
    /// Needs a + 1 &lt; Length. Example: keys at 1.0 s and 2.5 s give 1.5. Keys that share a time
    /// give 0.
    /// </summary>
    public float TimeToNextKeyframe(int a)
    {
        return m_keys[a + 1].TimeIndex - m_keys[a].TimeIndex;
    }

    public string GetAudioEvent()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(m_audioclip);
        stringBuilder.Replace('_', '/');

        // Replacing one character with another keeps the length unchanged, so this index in the
        // source string points at the same character in the builder. Example: "a_b_c" becomes
        // "a/b/c" and then "a/b_c".
        int i0 = m_audioclip.LastIndexOf("_");
        if (i0 >= 0)
        {
            stringBuilder[i0] = '_';
        }

        return stringBuilder.ToString();
    }

    public string m_audioclip;
    public float m_audioStartTime = 0f;
    public Keyframe[] m_keys;

    [Serializable]
    public class Keyframe : IComparable
    {
        /// <summary>
        /// Sorts by time first, then by the raw stored layer. The cast throws for anything that is
        /// not a Keyframe.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            Keyframe b = (Keyframe)obj;

            if (m_timeIndex < b.m_timeIndex)
            {
                return -1;
            }
            if (m_timeIndex > b.m_timeIndex)
            {
                return 1;
            }
            if (m_layer < b.m_layer)
            {
                return -1;
            }
            if (m_layer > b.m_layer)
            {
                return 1;
            }
            return 0;
        }

        public int Index { get { return m_index; } }
        public string AnimationName { get { return m_animationName; } }
        public float TimeIndex { get { return m_timeIndex; } }
        /// <summary>
        /// The stored value is one-based: a stored 1 reads as layer 0.
        /// </summary>
        public int Layer { get { return m_layer - 1; } }
        public float Weight { get { return m_weight; } }
        public string[] TargetJoints { get { return m_targetJoints; } }
        public float Speed { get { return m_normalizedSpeed; } }
        public float Duration { get { return m_duration; } }
        public AnimationClip Clip { get { return m_animationClip; } }
        public bool Enabled { get { return m_enabled; } }

        public void SetIndex(int index)
        {
            m_index = index;
        }

        public string GetName()
        {
            return string.Format("{0}{1}", m_animationName, Index);
        }

        public void SetAnimationClip(AnimationClip clip)
        {
            m_animationClip = clip;
        }

        [SerializeField]
        private float m_timeIndex;

        [SerializeField]
        private string m_animationName;

        [SerializeField]
        private int m_layer;

        [SerializeField]
        private float m_weight;

        [SerializeField]
        private string[] m_targetJoints;

        [SerializeField]
        private float m_normalizedSpeed;

        [SerializeField]
        private float m_duration;

        [SerializeField]
        private AnimationClip m_animationClip;

        [SerializeField]
        private bool m_enabled = true;

        /// <summary>
        /// This field is not serialized, so it keeps the value given by the last SetIndex call.
        /// </summary>
        private int m_index;
    }
}
