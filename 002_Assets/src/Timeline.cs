using System;
using System.Collections.Generic;
using Fabric;
using Logging;
using WelreLia;
using UnityEngine;
using Range = WelreLia.Range;
using Animation = UnityEngine.Animation;
using PlayerUtility = ReferenceExtensions;

/// <summary>
/// Plays a sequence of commands.  Currently supports spawning prefabs and destroying prefabs spawned in by this timeline.
/// 
/// </summary>
public class Timeline : MonoBehaviour
{
    /// <summary>
    /// Receives the uid of each command whose node is created, when that uid is valid; it is
    /// invoked before any object is placed or any sound plays.
    /// </summary>
    public delegate void CallbackDelegate(int callbackUid);

    /// <summary>
    /// A collection of commands to run in the timeline.
    /// </summary>
    public List<TimelineData.CommandData> commands = new List<TimelineData.CommandData>();

    /// <summary>
    /// Playback of the timeline will loop if set to true, otherwise after the timeline finishes
    /// the behavior will remove itself from the game object.
    /// </summary>
    public bool looping;

    /// <summary>
    /// Playback of the time will select a random range on start. PlayRange does not need to be called.
    /// If a range is already playing, this will do nothing.
    /// </summary>
    public bool playRandomRange;

    /// <summary>
    /// Ensures the timeline is last in the update chain. NOTE: May cause visual artifacts. Expensive to enable.
    /// </summary>
    public bool lateUpdate;

    /// <summary>
    /// When used, timeline data is used from the referenced data file rather than exposed within the Timeline component instance.
    /// </summary>
    public TimelineData data;

    // Timeline playback state
    private int nextCommand = 0;
    /// <summary>
    /// Seconds since playback or the current range began; it is advanced by Time.deltaTime each
    /// frame and compared against command start and duration.
    /// </summary>
    private float time = 0.0f;

    /// <summary>
    /// game object that owns this game object
    /// </summary>
    public GameObject owner;

    /// <summary>
    /// game object responsible for audio ( aka the player )
    /// </summary>
    public GameObject source;

    /// <summary>
    /// Setting the target pushes it at once into every VFXTargetBase under the active nodes, and
    /// later nodes receive it as they are created.
    /// </summary>
    public Transform Target
    {
        set
        {
            target = value;
            UpdateTarget();
        }
    }

    private Transform target;

    public CallbackDelegate Callback
    {
        set { callback = value; }
    }

    private CallbackDelegate callback;

    /// <summary>
    /// Time.time captured by Stop; zombie trails count as alive until this plus their trail time. A
    /// value of 0 means Stop has not been called, so trails are ignored.
    /// </summary>
    private float m_ZombieTime = 0.0f;

    /// <summary>
    /// One spawned effect. The particle and trail arrays are filled only when a zombie node begins
    /// dying or when the speed changes.
    /// </summary>
    public class Node
    {
        public GameObject gameObj;
        public bool completed = false;
        public ParticleSystem[] particleSystems;
        public TrailRenderer[] trails;
    }

    /// <summary>
    /// Keyed by the command itself, so each command has at most one live node, and a command that
    /// already has one is not spawned again.
    /// </summary>
    private Dictionary<TimelineData.CommandData, Node> activeNodes
        = new Dictionary<TimelineData.CommandData, Node>();

    /// <summary>
    /// Maps a range ID to its commands. It is rebuilt from the inline commands list and not from
    /// the data asset.
    /// </summary>
    private Dictionary<int, List<TimelineData.CommandData>> m_Ranges = new Dictionary<int, List<TimelineData.CommandData>>();
    /// <summary>
    /// A value of -1 means the whole timeline plays; otherwise only commands in this range are
    /// spawned and kept.
    /// </summary>
    private int m_RangeBeingPlayed = -1;

    /// <summary>
    /// Set by Kill so that a pooled re-enable skips the reset in OnEnable. DoUpdate clears it again
    /// when the object is returned to the pool.
    /// </summary>
    private bool m_AwaitingRecycle = false;

    private bool m_RenderStateActive = true;

    private struct TimelineAudioInstance
    {
        public readonly string rawEventName;
        public readonly string eventNameWithTagsReplaced;
        public readonly GameObject gameObject;

        public TimelineAudioInstance(string rawEventName, string eventNameWithTagsReplaced, GameObject gameObject)
        {
            this.rawEventName = rawEventName;
            this.eventNameWithTagsReplaced = eventNameWithTagsReplaced;
            this.gameObject = gameObject;
        }
    }

    /// <summary>
    /// Sounds started by audioStart or audioStartOnce that have not yet been stopped;
    /// KillAllPlayingSounds stops every one of them.
    /// </summary>
    private List<TimelineAudioInstance> currentlyPlayingAudio = new List<TimelineAudioInstance>();
    /// <summary>
    /// Raw event names already played through audioStartOnce, so each name plays at most once until
    /// KillAllPlayingSounds clears the list.
    /// </summary>
    private List<string> previouslyPlayedAudio = new List<string>();

    /// <summary>
    /// Gets the commands in this Timeline instance. If a Data object is set, this returns that data.
    /// </summary>
    /// <returns></returns>
    private List<TimelineData.CommandData> GetCommands()
    {
        if (data == null)
        {
            return commands;
        }
        else
        {
            return data.commands;
        }
    }

    /// <summary>
    /// Returns the total duration of the timeline.  Does not include loop time.
    /// </summary>
    /// <returns></returns>
    public float CalcTotalDuration()
    {
        // The result is the latest start + duration of any command, for example commands (0,2) and
        // (1,3) give 4. An empty list gives 0.
        float totalDuration = 0.0f;

        List<TimelineData.CommandData> localCommands = GetCommands();

        for (int i = localCommands.Count - 1; i >= 0; --i)
        {
            float endTime = localCommands[i].start + localCommands[i].duration;
            if (endTime > totalDuration)
            {
                totalDuration = endTime;
            }
        }

        return totalDuration;
    }

    /// <summary>
    /// Destroys a node that might not be fully created as a Particle System.
    /// This is for when the timeline is being destroyed after an invalid joint is
    /// found and the particle system hasn't been initialized yet and attached
    /// to the GameObject.
    /// </summary>
    /// <param name="go"></param>
    private void DestroyPartiallyCreatedNode(GameObject go)
    {
        // An object holding a VisualEffect is only stopped and left to finish on its own; any
        // other object is destroyed outright.
        if (go != null)
        {
            VisualEffect vfx = go.GetComponent<VisualEffect>();
            if (vfx != null)
            {
                vfx.Stop();
            }
            else
            {
                GameObject.Destroy(go);
            }
        }
    }

    /// <summary>
    /// Returns whether any joint was named, which is not the same as whether one was found. Later
    /// entries in joints overwrite earlier matches, so the last one found wins.
    /// </summary>
    private bool GetJoint(GameObject m_OwnerGO, TimelineData.CommandData a_cd, ref GameObject joint_go)
    {
        bool anyJointSpecified = false;
        if (!string.IsNullOrWhiteSpace(a_cd.joint) && a_cd.joint != "None")
        {
            anyJointSpecified = true;
            if (m_OwnerGO)
                joint_go = GameObjectExtensions.FindChildGameObjectByName(m_OwnerGO, a_cd.joint);
        }

        if (joint_go == null && a_cd.joints != null && a_cd.joints.Length > 0)
        {
            for (int j = 0; j < a_cd.joints.Length; ++j)
            {
                if (!string.IsNullOrWhiteSpace(a_cd.joints[j]) && a_cd.joints[j] != "None")
                {
                    anyJointSpecified = true;
                    if (m_OwnerGO)
                    {
                        GameObject found = GameObjectExtensions.FindChildGameObjectByName(m_OwnerGO, a_cd.joints[j]);
                        if (found != null)
                            joint_go = found;
                    }
                }
            }
        }

        // For Loc_TargetJoint, T_ChassisJ is tried as a fallback when the owner has no joint of
        // that name.
        if (m_OwnerGO && joint_go == null && a_cd.joint == "Loc_TargetJoint")
        {
            anyJointSpecified = true;
            joint_go = GameObjectExtensions.FindChildGameObjectByName(m_OwnerGO, "T_ChassisJ");
            if (joint_go != null)
            {
                Logger.WarningConcatWithExplicitContext(m_OwnerGO, GameLog.TIMELINE,
                    "Timeline: Joint not found in owner. timeline=",
                    gameObject.name, " joint=", a_cd.joint,
                    " owner=", m_OwnerGO.name, " prefab=", a_cd.prefab.name,
                    " Found T_ChassisJ so player is in vehicle form, using this joint instead.  VFX need to make this work with robots and vehicles.");
            }
        }

        return anyJointSpecified;
    }

    private Node CreateNode(TimelineData.CommandData a_cd)
    {
        GameObject go = null;
        // An object is spawned only when both a prefab and clientPrefab are set. Audio and the
        // callback run whatever the prefab is.
        if (a_cd.prefab && a_cd.clientPrefab)
        {
            go = PrefabPoolManager.Instantiate(a_cd.prefab, transform.position, transform.rotation);
        }

        if (callback != null && UidUtils.IsUidValid(a_cd.uid))
        {
            callback(a_cd.uid);
        }

        if (!string.IsNullOrEmpty(a_cd.audioEventName))
        {
            // Tags in the event name are resolved against source, or against owner when source is
            // missing. Playback, however, is always posted on owner.
            GameObject m_AudioGO = source;
            if (m_AudioGO == null)
            {
                m_AudioGO = owner;
            }
            string audioStringTagsReplaced = AudioEventTags.GetEventNameWithTagsReplaced(a_cd.audioEventName, m_AudioGO);

            GameObject gameObjectForAudio = owner;

            if (a_cd.audioOneshot)
            {
                InitialiseParameters audioInitParms = null;
                if (source != null && PlayerUtility.IsLocalPlayer(source))
                {
                    audioInitParms = AudioManager.InitParams_ImportantToPlayer;
                }

                PlaySound("audioOneshot", a_cd.audioEventName, audioStringTagsReplaced, gameObjectForAudio, audioInitParms);
            }

            if (a_cd.audioStart)
            {
                InitialiseParameters audioInitParms = null;
                if (source != null && PlayerUtility.IsLocalPlayer(source))
                {
                    audioInitParms = AudioManager.InitParams_ImportantToPlayer;
                }

                TimelineAudioInstance instance = PlaySound("audioStart", a_cd.audioEventName, audioStringTagsReplaced,
                    gameObjectForAudio, audioInitParms);
                currentlyPlayingAudio.Add(instance);
            }

            // Only the first matching instance is stopped. The stop is posted with this command's
            // tag-replaced name and not the stored one.
            if (a_cd.audioStop && currentlyPlayingAudio.Count > 0)
            {
                for (int i = 0; i < currentlyPlayingAudio.Count; i++)
                {
                    TimelineAudioInstance instance = currentlyPlayingAudio[i];
                    if (instance.rawEventName == a_cd.audioEventName)
                    {
                        AudioManager.PostEvent(audioStringTagsReplaced, ActionType.StopSound, instance.gameObject);

                        Logger.DebugConcat(GameLog.TIMELINE,
                            "AudioManager.PostEvent audioStop",
                            " EventName=", audioStringTagsReplaced,
                            " EventAction=StopSound",
                            " gameObjectForAudio=", instance.gameObject);

                        currentlyPlayingAudio.RemoveAt(i);
                        break;
                    }
                }
            }
            if (a_cd.audioStartOnce && !previouslyPlayedAudio.Contains(a_cd.audioEventName))
            {
                InitialiseParameters audioInitParms = null;
                if (source != null && PlayerUtility.IsLocalPlayer(source))
                {
                    audioInitParms = AudioManager.InitParams_ImportantToPlayer;
                }

                TimelineAudioInstance instance = PlaySound("audioStartOnce", a_cd.audioEventName, audioStringTagsReplaced,
                    gameObjectForAudio, audioInitParms);
                previouslyPlayedAudio.Add(a_cd.audioEventName);
                currentlyPlayingAudio.Add(instance);
            }
        }

        if (go)
        {
            // Workaround for vfx which are flipped inappropriately.  VFX should not use negative x.
            var flipped = new Vector3(Mathf.Sign(go.transform.localScale.x),
                Mathf.Sign(go.transform.localScale.y),
                Mathf.Sign(go.transform.localScale.z));

            Timeline childTimeline = go.GetComponent<Timeline>();
            // A nested timeline inherits this owner only when it has none of its own.
            if (childTimeline && childTimeline.owner == null)
            {
                childTimeline.owner = owner;
            }

            GameObject joint_go = null;
            bool anyJointSpecified = GetJoint(owner, a_cd, ref joint_go);

            if (anyJointSpecified)
            {
                if (owner == null)
                {
                    Logger.Error(GameLog.TIMELINE,
                        "Timeline: Joint specified but owner is NULL. timeline=" +
                        gameObject.name + " joint=" + a_cd.joint +
                        " prefab=" + a_cd.prefab.name);
                }

                if (joint_go == null)
                {
                    if (owner)
                    {
                        Logger.WarningConcatWithExplicitContext(owner, GameLog.TIMELINE,
                            "Timeline: Joint not found in owner. timeline=",
                            gameObject.name, " joint=", a_cd.joint,
                            " owner=", owner.name, " prefab=", a_cd.prefab.name);

                        // When a named joint is missing on an existing owner, the whole timeline
                        // is stopped and this command produces no node.
                        DestroyPartiallyCreatedNode(go);

                        Stop();
                        nextCommand = GetCommands().Count;

                        return null;
                    }
                    else
                    {
                        Logger.WarningConcatWithExplicitContext(gameObject, GameLog.TIMELINE,
                            "Timeline: Playing at a position but a joint is specified in timeline. timeline=",
                            gameObject.name, " joint=", a_cd.joint,
                            " prefab=", a_cd.prefab.name);
                        // With no owner, the effect falls back to this timeline's own transform.
                        go.transform.parent = transform;
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localRotation = Quaternion.identity;
                    }
                }
                else if (a_cd.worldSpace)
                {
                    go.transform.position = joint_go.transform.position;
                    go.transform.rotation = joint_go.transform.rotation;

                    if (a_cd.m_UseAimDirection)
                    {
                        // The aim direction is read from this timeline's own object and not from
                        // the spawned object.
                        VisualEffect vfx = GetComponent<VisualEffect>();

                        if (vfx)
                            go.transform.rotation = Quaternion.Euler(new Vector3(0, vfx.AimDirection(), 0));
                    }
                }
                else
                {
                    go.transform.parent = joint_go.transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                }

                // Add on a child detector for cleanup
                TimelineChild tc = go.GetOrAddComponent<TimelineChild>();
                // The marker lets a spawned object that outlives its node be traced back to this
                // timeline.
                tc.parent = this;
            }
            else
            {
                if (a_cd.worldSpace)
                {
                    go.transform.position = transform.position;
                    go.transform.rotation = transform.rotation;
                }
                else
                {
                    go.transform.parent = transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                }

                // Add on a child detector for cleanup
                TimelineChild tc = go.GetOrAddComponent<TimelineChild>();
                tc.parent = this;
            }

            Vector3 scale = Vector3.one;
            // A scale of 0 keeps the unit scale, so only the sign flip is applied.
            if (a_cd.scale != 0.0f)
            {
                scale *= a_cd.scale;
            }

            // When set, this replaces the command's scale entirely so that the world scale comes
            // out near 1. For example, a parent lossy scale of 2 gives a local scale of 0.5. A
            // zero parent axis gives infinity.
            if (a_cd.inverseParentScale && go.transform.parent != null)
            {
                Vector3 localScale = go.transform.parent.lossyScale;
                scale = new Vector3(1f / localScale.x, 1f / localScale.y, 1f / localScale.z);
            }

            go.transform.localScale = new Vector3(
                flipped.x * scale.x,
                flipped.y * scale.y,
                flipped.z * scale.z);

            UpdateTarget(go);

            return new Node
            {
                gameObj = go
            };
        }

        return null;
    }

    private static TimelineAudioInstance PlaySound(string label, string rawEventName, string eventNameWithTagsReplaced, GameObject gameObjectForAudio,
        InitialiseParameters initParams)
    {
        AudioManager.PostEvent(eventNameWithTagsReplaced, ActionType.PlaySound, null, gameObjectForAudio, initParams);

        Logger.DebugConcat(GameLog.TIMELINE,
            "AudioManager.PostEvent ", label,
            " EventName=", eventNameWithTagsReplaced,
            " EventAction=PlaySound",
            " gameObjectForAudio=", gameObjectForAudio);

        return new TimelineAudioInstance(rawEventName, eventNameWithTagsReplaced, gameObjectForAudio);
    }

    /// <summary>
    /// Play the Timeline contained in a TimelineData asset.
    /// This will create the necessary Unity Components to play the Timeline.
    /// </summary>
    /// <param name="data">TimelineData asset to play</param>
    /// <param name="pos">position where to play the timeline</param>
    /// <param name="rot">orientation</param>
    /// <param name="owner">GameObject that owns this game object</param>
    public static Timeline Play(TimelineData data, Vector3 pos, Quaternion rot, GameObject owner = null)
    {
        Timeline timeline = null;
        if (data != null)
        {
            // The name concatenates the asset, so it takes the ScriptableObject's ToString text.
            GameObject go = new GameObject
            {
                name = "Timeline_" + data,
                transform =
                {
                    position = pos,
                    rotation = rot
                }
            };

            timeline = go.AddComponent<Timeline>();
            timeline.data = data;
            timeline.owner = owner;
        }

        return timeline;
    }


    /// <summary>
    /// Play the Timeline contained in a TimelineData asset.
    /// This will create the necessary Unity Components to play the Timeline.
    /// </summary>
    /// <param name="data">TimelineData asset to play</param>
    /// <param name="pos">position where to play the timeline</param>
    /// <param name="owner">GameObject that owns this game object</param>
    /// <returns>The timeline component added or null if there was an error.</returns>
    public static Timeline Play(TimelineData data, Vector3 pos, GameObject owner = null)
    {
        return Play(data, pos, Quaternion.identity, owner);
    }

    /// <summary>
    /// Play the Timeline contained in a TimelineData asset.
    /// This will create the necessary Unity Components to play the Timeline.
    /// Behaves as if it were a child of the requesting GameObject, and will match its rotation and position.
    /// </summary>
    /// <param name="data">TimelineData asset to play</param>
    /// <param name="owner">GameObject that owns this game object</param>
    /// <returns></returns>
    public static Timeline Play(TimelineData data, GameObject owner)
    {
        Timeline timelineComponent = null;
        if (data != null)
        {
            // Owner must not be null here; the null check covers only data.
            timelineComponent = Play(data, owner.transform.position, owner.transform.rotation, owner);
        }

        return timelineComponent;
    }

    private void CreateRangeDictionary()
    {
        if (m_Ranges.Count != 0)
        {
            m_Ranges.Clear();
        }

        bool hasAnyRangeIdAssigned = false;
        // If no range command has a non-zero ID, range commands are given their list index as ID.
        // Note that this overwrites the command objects.
        for (int i = 0; i < commands.Count; i++)
        {
            if (commands[i].range && commands[i].rangeID != 0)
                hasAnyRangeIdAssigned = true;
        }
        if (!hasAnyRangeIdAssigned)
        {
            for (int i = 0; i < commands.Count; i++)
            {
                if (commands[i].range)
                {
                    commands[i].rangeID = i;
                }
            }
        }

        for (int i = 0; i < commands.Count; i++)
        {
            if (commands[i].range)
            {
                if (!m_Ranges.ContainsKey(commands[i].rangeID))
                {
                    List<TimelineData.CommandData> commandData = new List<TimelineData.CommandData>();
                    m_Ranges.Add(commands[i].rangeID, commandData);
                    m_Ranges[commands[i].rangeID].Add(commands[i]);
                }
                else
                {
                    m_Ranges[commands[i].rangeID].Add(commands[i]);
                }
            }
        }
    }

    public void PlayRange(Range rangeID)
    {
        if (looping)
        {
            Logger.Error(GameLog.TIMELINE,
                "Timeline.PlayRange - Playing a range on a looping timeline. This is not supported!", gameObject);
            return;
        }

        // Picks one of the existing range IDs at random.
        if (rangeID == Range.Random)
        {
            if (m_Ranges.Count > 0)
            {
                var maxRange = m_Ranges.Count;
                PlayRange(new List<int>(m_Ranges.Keys)[UnityEngine.Random.Range(0, maxRange)]);
            }
            else
            {
                Logger.ErrorConcat(GameLog.TIMELINE,
                    "Timeline.PlayRange WelreLia.Range.Random, no ranges found in ", gameObject);
                return;
            }
        }
        else
        {
            // Resolves a Range to the rangeID of the first range command whose uid equals it.
            int index = FindRange(rangeID);
            if (index == -1)
            {
                Logger.ErrorConcat(GameLog.TIMELINE,
                    "Timeline.PlayRange Attempting to play range ", rangeID, ". not found in ", gameObject);
            }
            else
            {
                PlayRange(index);
            }
        }
    }

    private void PlayRange(int rangeID)
    {
        // Reset clears m_RangeBeingPlayed and rebuilds the ranges, so it must run before the new
        // range is set.
        Reset();

        nextCommand = FindRangeFirstCommandIdx(rangeID);
        if (nextCommand == -1)
            nextCommand = 0;

        m_RangeBeingPlayed = rangeID;

        // Setup the timeline to start at the first command in the selected
        TimelineData.CommandData startCommand = FindRangeFirstCommand(rangeID);
        if (startCommand != null)
        {
            // Time jumps to the range's first start, so the commands before it are skipped instead
            // of waited on.
            time = startCommand.start;
        }
        else
        {
            time = 0;
        }
    }

    private void OnEnable()
    {
        // After Kill, re-enabling leaves the state alone until the object has been recycled.
        if (m_AwaitingRecycle)
            return;

        time = 0.0f;
        nextCommand = 0;
        m_RangeBeingPlayed = -1;

        CreateRangeDictionary();

        if (playRandomRange)
        {
            PlayRange(Range.Random);
        }

        SetRenderState(true);
    }

    private void Update()
    {
        if (!lateUpdate)
            DoUpdate();
    }

    private void LateUpdate()
    {
        if (lateUpdate)
            DoUpdate();
    }

    private bool IsInRange(int rangeId)
    {
        // An unknown range counts as out of range, which ends playback on the next check.
        if (rangeId == -1)
            return false;

        if (!m_Ranges.ContainsKey(rangeId))
            return false;

        for (int i = 0; i < m_Ranges[rangeId].Count; ++i)
        {
            // The end of the window is exclusive, so the range ends once time reaches the largest
            // start + duration.
            if (time >= m_Ranges[rangeId][i].start &&
                time < m_Ranges[rangeId][i].start + m_Ranges[rangeId][i].duration)
            {
                return true;
            }
        }

        return false;
    }

    private void DoUpdate()
    {
        // Cleanup destroyed nodes
        CleanUpDestroyedNodes();

        // Update the current time
        time += Time.deltaTime;

        // Process any commands
        ProcessTime();

        // If we have finished executing commands then loop or remove.
        if ((activeNodes.Count == 0 && time > CalcTotalDuration()) ||
            (m_RangeBeingPlayed != -1 && !IsInRange(m_RangeBeingPlayed)))
        {
            // A timeline ends once it has no nodes and is past its total duration, or as soon as
            // time leaves the chosen range.
            if (looping)
            {
                Reset();
            }
            else
            {
                PrefabPoolManager.Destroy(gameObject);
                m_AwaitingRecycle = false;
            }
        }
    }

    private void ProcessTime()
    {
        bool didWork = false;

        List<TimelineData.CommandData> localCommands = GetCommands();

        // This relies on commands being sorted by start; an earlier start that appears later in
        // the list waits behind a later start before it spawns.
        while (nextCommand < localCommands.Count && time >= localCommands[nextCommand].start)
        {
            if (m_RangeBeingPlayed == -1 ||
                (m_Ranges.ContainsKey(m_RangeBeingPlayed) &&
                 m_Ranges[m_RangeBeingPlayed].Contains(localCommands[nextCommand])))
            {
                if (!activeNodes.ContainsKey(localCommands[nextCommand]))
                {
                    Node newNode = CreateNode(localCommands[nextCommand]);
                    if (newNode != null)
                    {
                        activeNodes.Add(localCommands[nextCommand], newNode);
                        didWork = true;
                    }
                }
            }

            // This advances even when a command is skipped or its node fails, so each command is
            // tried once per pass.
            nextCommand++;
        }

        // Destroy all nodes that have been spawned and that have finished playing.
        List<TimelineData.CommandData> keysToRemove = new List<TimelineData.CommandData>();
        foreach (var behavior in activeNodes)
        {
            // This marks an expired, missing, completed or out-of-range node. DestroyNode may
            // still keep a zombie node alive until its effects die.
            if (time > behavior.Key.start + behavior.Key.duration || behavior.Value == null || behavior.Value.completed ||
                (m_RangeBeingPlayed != -1 &&
                 (!m_Ranges.ContainsKey(m_RangeBeingPlayed) ||
                  !m_Ranges[m_RangeBeingPlayed].Contains(behavior.Key))))
            {
                keysToRemove.Add(behavior.Key);
            }
        }

        for (int i = keysToRemove.Count - 1; i >= 0; --i)
        {
            DestroyNode(keysToRemove[i]);
            didWork = true;
        }

        // Newly spawned or removed nodes have the current hidden or shown state applied to them.
        if (didWork)
            UpdateRenderState(m_RenderStateActive);
    }

    /// <summary>
    /// Resets the timeline to the beginning, destroys all spawned nodes.
    /// </summary>
    private void Reset()
    {
        // Reset the time
        time = 0.0f;
        nextCommand = 0;

        m_RangeBeingPlayed = -1;

        CreateRangeDictionary();

        // Destroy all nodes that have been spawned, special node types will handle silence on their own
        // might want some overriding ability for destruction...
        List<TimelineData.CommandData> keysToRemove = new List<TimelineData.CommandData>(activeNodes.Keys);
        for (int i = keysToRemove.Count - 1; i >= 0; --i)
        {
            // Forced, so zombie nodes are removed at once instead of fading out.
            DestroyNode(keysToRemove[i], true);
        }
    }

    private void OnDisable()
    {
        Kill();
        KillAllPlayingSounds();
        SetRenderState(true);
    }

    /// <summary>
    /// Removes the Timeline behavior immediately causing all child nodes to die off immediately.
    /// </summary>
    public void Kill()
    {
        // Destroy all nodes that have been spawned, special node types will handle silence on their own
        // might want some overriding ability for destruction...
        List<TimelineData.CommandData> keysToRemove = new List<TimelineData.CommandData>(activeNodes.Keys);
        for (int i = keysToRemove.Count - 1; i >= 0; --i)
        {
            DestroyNode(keysToRemove[i], true);
        }

        // Moving time to the end makes the next update treat the timeline as finished.
        time = CalcTotalDuration();

        m_AwaitingRecycle = true;
    }

    /// <summary>
    /// Stops all sounds that audioStart has started that have not been concluded by an audioStop command
    /// </summary>
    public void KillAllPlayingSounds()
    {
        foreach (var instance in currentlyPlayingAudio)
        {
            AudioManager.PostEvent(instance.eventNameWithTagsReplaced, ActionType.StopSound,
                instance.gameObject);
        }

        currentlyPlayingAudio.Clear();
        previouslyPlayedAudio.Clear();
    }

    /// <summary>
    /// Stops the Timeline behavior cleanly allowing any child nodes to die off normally.
    /// </summary>
    public void Stop()
    {
        // Destroy all nodes that have been spawned, special node types will handle silence on their own
        // might want some overriding ability for destruction...
        List<TimelineData.CommandData> keysToRemove = new List<TimelineData.CommandData>(activeNodes.Keys);
        for (int i = keysToRemove.Count - 1; i >= 0; --i)
        {
            DestroyNode(keysToRemove[i]);
        }

        time = CalcTotalDuration();
        // Clearing looping makes the end check destroy the timeline instead of restarting it.
        looping = false;
        m_ZombieTime = Time.time;
    }

    /// <summary>
    /// Destroys a node and removes it from the dictionary
    /// </summary>
    /// <param name="key"></param>
    private void DestroyNode(TimelineData.CommandData key, bool force = false)
    {
        bool remove = false;
        // If its stopped then destroy it.
        Node node = activeNodes[key];
        if (node == null)
            Logger.Error(GameLog.TIMELINE, "key: " + key.prefab.name);

        // Handle the Zombie nodes seperately
        if (!node.completed)
        {
            node.completed = true;

            // Handle Zombie nodes through
            if (key.zombie)
            {
                // This stops this key's particles and caches its particle systems and trails for
                // the later alive checks.
                if (node.gameObj)
                {
                    node.particleSystems = node.gameObj.GetComponentsInChildren<ParticleSystem>();
                    for (int j = node.particleSystems.Length - 1; j >= 0; --j)
                    {
                        node.particleSystems[j].Stop(true);
                        node.particleSystems[j].SendMessage("OnStop", SendMessageOptions.DontRequireReceiver);
                    }

                    node.trails = node.gameObj.GetComponentsInChildren<TrailRenderer>();
                }
            }
            else
                remove = true;
        }
        else if (key.zombie)
        {
            // Despite its name, this is true while anything is still alive. Only the first
            // non-null particle system of the node is tested.
            bool allDied = false;
            if (node.particleSystems != null)
                for (int j = node.particleSystems.Length - 1; j >= 0; --j)
                {
                    if (node.particleSystems[j])
                    {
                        allDied |= node.particleSystems[j].IsAlive(true);
                        break;
                    }
                }

            if (node.trails != null && m_ZombieTime != 0.0f)
            {
                float curTime = Time.time;
                for (int j = node.trails.Length - 1; j >= 0; --j)
                {
                    if (curTime < m_ZombieTime + node.trails[j].time)
                    {
                        allDied = true;
                        break;
                    }
                }
            }

            if (!allDied)
            {
                remove = true;
            }
        }

        // A zombie node is removed only once neither its particles nor its trails remain alive, or
        // when forced.
        if (remove || force)
        {
            activeNodes.Remove(key);
            VisualEffect ve = null;
            if (node != null && node.gameObj != null)
            {
                ve = node.gameObj.GetComponent<VisualEffect>();
            }

            if (ve != null)
            {
                ve.Stop();
            }
            else if (node != null)
            {
                GameObject.Destroy(node.gameObj);
            }
        }
    }

    /// <summary>
    /// Can inspect if this timeline requires an owner for aattachment. Relies on the timeline data being
    /// populated for the check to be accurate. Data setup outside the visual editor is an example where
    /// data would not be populated in the editor time, but added at run time.
    /// </summary>
    /// <returns></returns>
    public bool RequiresOwner()
    {
        List<TimelineData.CommandData> localCommands = GetCommands();

        for (int i = localCommands.Count - 1; i >= 0; --i)
        {
            // A non-blank joint counts, including "None", and the joints array is not checked.
            if (!string.IsNullOrWhiteSpace(localCommands[i].joint))
            {
                return true;
            }
        }

        return false;
    }

    private void UpdateTarget()
    {
        if (target != null)
        {
            List<Node> allNodes = new List<Node>(activeNodes.Values);
            for (int i = allNodes.Count - 1; i >= 0; --i)
            {
                UpdateTarget(allNodes[i].gameObj);
            }
        }
    }

    private void UpdateTarget(GameObject go)
    {
        if (target != null)
        {
            VFXTargetBase[] targetComponents = go.GetComponentsInChildren<VFXTargetBase>();
            for (int i = targetComponents.Length - 1; i >= 0; --i)
            {
                targetComponents[i].Target = target;
            }
        }
    }

    public T[] GetComponentsTimeline<T>() where T : Component
    {
        List<T> components = new List<T>();

        List<Node> allNodes = new List<Node>(activeNodes.Values);
        for (int i = allNodes.Count - 1; i >= 0; --i)
        {
            if (allNodes[i] != null && allNodes[i].gameObj != null)
            {
                components.AddRange(allNodes[i].gameObj.GetComponentsInChildren<T>());
            }
        }

        return components.ToArray();
    }


    public void SetPlaybackSpeed(float speed)
    {
        List<Node> allNodes = new List<Node>(activeNodes.Values);
        for (int i = allNodes.Count - 1; i >= 0; --i)
        {
            if (allNodes[i] != null && allNodes[i].gameObj != null)
            {
                allNodes[i].particleSystems = allNodes[i].gameObj.GetComponentsInChildren<ParticleSystem>();
                for (int j = allNodes[i].particleSystems.Length - 1; j >= 0; --j)
                {
                    allNodes[i].particleSystems[j].playbackSpeed = speed;
                }
            }
        }

        // This searches the timeline's own hierarchy, and it skips Animation components that have
        // a VFX_AnimationEventControl.
        Animation[] anims = GetComponentsInChildren<Animation>();
        foreach (var currAnim in anims)
        {
            VFX_AnimationEventControl control = currAnim.gameObject.GetComponent<VFX_AnimationEventControl>();
            if (control == null)
            {
                foreach (AnimationState currState in currAnim)
                {
                    currState.speed = speed;
                }
            }
        }
    }

    private void CleanUpDestroyedNodes()
    {
        List<TimelineData.CommandData> keysToRemove = new List<TimelineData.CommandData>();
        foreach (var pair in activeNodes)
        {
            // A node is dropped when its object was destroyed elsewhere. The node itself must not
            // be null here.
            if (pair.Value.gameObj == null)
            {
                keysToRemove.Add(pair.Key);
            }
        }

        for (int i = keysToRemove.Count - 1; i >= 0; --i)
        {
            activeNodes.Remove(keysToRemove[i]);
        }
    }

    /// <summary>
    /// Returns index to range
    /// </summary>
    /// <param name="rangeID"></param>
    /// <returns></returns>
    private int FindRange(Range rangeID)
    {
        int listSize = commands.Count;
        for (int i = 0; i < listSize; i++)
        {
            if (commands[i].range && commands[i].uid == (int)rangeID)
            {
                return commands[i].rangeID;
            }
        }

        Logger.Error(GameLog.TIMELINE, "Timeline.FindRange failed " + rangeID, gameObject);

        return -1;
    }

    /// <summary>
    /// Returns the index in Timeline.commands to the first command within the given range.
    /// </summary>
    /// <param name="rangeID"></param>
    /// <returns></returns>
    private int FindRangeFirstCommandIdx(int rangeID)
    {
        if (rangeID != -1)
        {
            int listSize = commands.Count;
            for (int i = 0; i < listSize; i++)
            {
                if (commands[i].rangeID == rangeID)
                {
                    return i;
                }
            }
        }
        else
        {
            Logger.Error(GameLog.TIMELINE, "Timeline.FindFirstCommandIdx - Range is -1", gameObject);
        }

        return -1;
    }

    /// <summary>
    /// Returns the first command in Timeline.commands within the given range.
    /// </summary>
    /// <param name="rangeID"></param>
    /// <returns></returns>
    private TimelineData.CommandData FindRangeFirstCommand(int rangeID)
    {
        if (rangeID != -1)
        {
            int listSize = commands.Count;
            for (int i = 0; i < listSize; i++)
            {
                if (commands[i].rangeID == rangeID)
                {
                    return commands[i];
                }
            }
        }
        else
        {
            Logger.Error(GameLog.TIMELINE, "Timeline.FindFirstCommand - Range is -1", gameObject);
        }

        return null;
    }

    /// <summary>
    /// Override the currently playing range
    /// Call from animation to avoid hitches
    /// </summary>
    /// <param name="range"></param>
    public void OverrideRange(float range)
    {
        // An animation curve value is floored to a range ID, for example 2.7 plays range 2. The
        // same value is ignored, which avoids restarting every frame.
        int rangeToPlay = Mathf.FloorToInt(range);

        if (rangeToPlay == m_RangeBeingPlayed)
        {
            return;
        }
        if (looping)
        {
            Logger.Error(GameLog.TIMELINE,
                "Timeline.OverrideRange - Playing a range on a looping timeline. This is not supported!", gameObject);
            return;
        }

        Reset();
        if (m_Ranges.Count > 0)
        {
            PlayRange(rangeToPlay);
        }
        else
        {
            Logger.ErrorConcat(GameLog.TIMELINE,
                "Timeline.OverrideRange rangeToPlay: " + rangeToPlay + ", no ranges setup on: ", gameObject);
            return;
        }
    }

    public bool GetRenderState()
    {
        return m_RenderStateActive;
    }

    public void SetRenderState(bool active)
    {
        m_RenderStateActive = active;
        UpdateRenderState(active);
    }

    private void UpdateRenderState(bool active)
    {
        List<Node> allNodes = new List<Node>(activeNodes.Values);
        for (int i = allNodes.Count - 1; i >= 0; --i)
        {
            if (allNodes[i] != null && allNodes[i].gameObj != null)
            {
                VisualEffect[] visualEffects =
                    allNodes[i].gameObj.GetComponentsInChildren<VisualEffect>();

                for (int visualEffectIdx = visualEffects.Length - 1; visualEffectIdx >= 0; --visualEffectIdx)
                {
                    visualEffects[visualEffectIdx].SetRenderState(active);
                }

                allNodes[i].gameObj.SetRenderState(active);

                // Inactive particles are included, so hiding and showing reactivates every
                // particle object.
                ParticleSystem[] particles = allNodes[i].gameObj.GetComponentsInChildren<ParticleSystem>(true);

                for (int particleIdx = 0; particleIdx < particles.Length; particleIdx++)
                {
                    particles[particleIdx].gameObject.SetActive(active);
                }
            }
        }

        gameObject.SetRenderState(active);
    }
}
