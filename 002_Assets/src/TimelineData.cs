using System;
using System.Collections.Generic;
using WelreLia;
using UnityEngine;

/// <summary>
/// Stores a collection of commands.
/// These commands will be executed by a Timeline instance at run-time.
/// </summary>
[Serializable]
public class TimelineData : ScriptableObject
{
    /// <summary>
    /// Stores a single command that should occur at a given time, including range ID,
    /// owner joint name, owner joints to try, event name, prefab, etcetera.
    /// </summary>
    [Serializable]
    public class CommandData
    {
        [Uid]
        public int uid;

        public float start;
        public float duration;

        /// <summary>
        /// Must be true, together with a prefab, for the object to spawn on this side.
        /// </summary>
        public bool clientPrefab = true;

        [RequiredValue(ErrorLevel.NoError)]
        public GameObject prefab;

        /// <summary>
        /// Negative values keep their sign and are multiplied into the prefab's flip.
        /// </summary>
        public float scale; // A scale of 0 means don't modify the prefabs scale.
        /// <summary>
        /// A zombie node lingers after its time ends, until its particles and trails finish.
        /// </summary>
        public bool zombie;
        public bool worldSpace;
        public bool inverseParentScale;
        public bool serverPrefab;
        public bool range;
        /// <summary>
        /// Groups commands for range playback. If every range command leaves this at 0, they are
        /// renumbered by list index.
        /// </summary>
        public int rangeID;
        public bool audioOneshot;
        public bool audioStart;
        public bool audioStop;
        public bool audioStartOnce;

        public bool m_UseAimDirection;
        
        public string joint;
        public string[] joints;

        [AudioEventField("", false)] public string audioEventName;
    }

    public List<CommandData> commands = new List<CommandData>();
}
