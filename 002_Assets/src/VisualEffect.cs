/*
 * Wraps a spawned effect instance. The static Play overloads take a prefab from PrefabPoolManager,
 * attach this component, store flags, target, owner and source, and optionally parent it under an
 * owner's attach point. Stop picks a teardown path and records it in high bits of m_flags, and
 * Update watches those bits each frame. It returns the object to the pool when timelines,
 * particles or trails are done, or drives the continue-and-kill components. OnEnable and OnDisable
 * register with VisualEffectManager and reset per-use state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VisualEffect : MonoBehaviour
{

    Transform m_Target;

    /// <summary>
    /// Caller flags from Play share this word with the internal bits 27 to 31 below. Play
    /// overwrites it and OnDisable zeroes it.
    /// </summary>
    uint m_flags;
    private const uint Flag_StoppingTimeline = 1u << 28; // 268435456
    private const uint Flag_SupressErrors = 1u << 29; // 536870912
    private const uint Flag_ZombieParticles = 1u << 30; // 1073741824
    private const uint Flag_Stopping = 1u << 31; // 2147483648
    private const uint Flag_ContinueAndKill = 1u<<27; //134217728

    private float m_ZombieTime = 0.0f;
    float m_AimDirection = 0;

    /// <summary>
    /// While false, Update disables child renderers every frame; see SetRenderState.
    /// </summary>
    private bool m_RenderStateActive = true;

    /// <summary>
    /// Write-only; a non-null value is pushed through UpdateTarget to every VFXTargetBase and
    /// Timeline in the hierarchy.
    /// </summary>
    public Transform Target
    {
        set
        {
            m_Target = value;
            UpdateTarget();
        }
    }

    public void SetAimDirection(float direction)
    {
        m_AimDirection = direction;

    }

    public float AimDirection()
    {
        return m_AimDirection;
    }

    /// <summary>
    /// Null gives false; otherwise it reads activeSelf, so an instance under an inactive parent
    /// still counts as active.
    /// </summary>
    public static bool IsActive(VisualEffect visual)
    {
        if (visual == null)
            return false;
        return visual.gameObject.activeSelf;
    }

    public static VisualEffect Play(GameObject prefab, Vector3 pos, uint flags = 0, GameObject owner = null, GameObject source = null, Transform target = null)
    {
        return Play(prefab, pos, Quaternion.identity, flags, owner, source, target);
    }

    /// <summary>
    /// A null attach point name parents the effect directly to the owner.
    /// </summary>
    public static VisualEffect Play(GameObject prefab, GameObject owner, GameObject source = null, uint flags = 0, float scale = 1.0f, Transform target = null)
    {
        string defaultAttachPointName = null;
        return Play(prefab, owner, defaultAttachPointName, source, flags, scale, target);
    }

    /// <summary>
    /// Spawns at the owner's pose, then reparents. A null owner logs an error and returns null
    /// without spawning, and a null result from the inner Play is returned unchanged.
    /// </summary>
    public static VisualEffect Play(GameObject prefab, GameObject owner, string attachPointName, GameObject source = null, uint flags = 0, float scale = 1.0f, Transform target = null)
    {
        if (owner == null)
        {
            Logging.Logger.Error<GameLog>(GameLog.VISUAL_EFFECT, "VisualEffect: Owner is NULL");
            return null;
        }

        VisualEffect visual = Play(prefab, owner.transform.position, owner.transform.rotation, flags, owner, source, target);
        if (visual != null)
        {
            Transform parent = owner.transform;

            if (!StringExtensions.IsNullOrWhiteSpace(attachPointName))
            {
                GameObject attachPoint = owner.FindChildGameObjectByName(attachPointName);
                // A missing Loc_TargetJoint is retried as T_ChassisJ before falling back to the
                // owner.
                if (attachPoint == null && attachPointName == "Loc_TargetJoint")
                {
					attachPoint = owner.FindChildGameObjectByName("T_ChassisJ");
                    if (attachPoint != null)
                    {
                        Logging.Logger.Warning<GameLog>(GameLog.VISUAL_EFFECT, "VisualEffect: prefab=" + prefab + " attachPoint=" + attachPointName +
                                                        " not found in owner=" + owner + "\nHave found T_ChassisJ so player is vehicle we'll attach to that instead. VFX need to make this effect work for robots and vehicles.");
                    }
                }

                if (attachPoint == null)
                {
                    Logging.Logger.Error<GameLog>(GameLog.VISUAL_EFFECT, "VisualEffect: prefab=" + prefab + " attachPoint=" + attachPointName +
                        " not found in owner=" + owner + "\nWill parent to the owner instead");
                }
                else
                {
                    parent = attachPoint.transform;
                }
            }

            // Zeroing local position and rotation after reparenting puts the effect exactly on the
            // chosen parent. Scale is uniform, so 2 gives (2, 2, 2) relative to it.
            visual.transform.parent = parent;
            visual.transform.localPosition = Vector3.zero;
            visual.transform.localRotation = Quaternion.identity;
            visual.transform.localScale = new Vector3(scale, scale, scale);
        }
        return visual;
    }


    /// <summary>
    /// Core spawn path that every other overload ends in. A null prefab or a failed pool
    /// instantiate returns null. Flags replace m_flags rather than combining with it. Owner and
    /// source go only to a Timeline on the root object, where components such as TwoToneInheritor
    /// read them.
    /// </summary>
    public static VisualEffect Play(GameObject prefab, Vector3 pos, Quaternion rot, uint flags = 0, GameObject owner = null, GameObject source = null, Transform target = null)
    {
        VisualEffect visual = null;

        if (prefab == null)
        {
            Logging.Logger.Error<GameLog>(GameLog.VISUAL_EFFECT, "VisualEffect: Prefab is NULL");
        }
        else
        {
            GameObject instance = PrefabPoolManager.Instantiate(prefab, pos, rot);

            if (instance != null)
            {
                visual = instance.GetOrAddComponent<VisualEffect>();
                if (visual != null)
                {
                    visual.m_flags = flags;
                    visual.Target = target;
                }
				Timeline tl = instance.GetComponent<Timeline>();
				if(tl)
				{
					tl.owner = owner;
					tl.source = source;
				}
            }
        }

        return visual;
    }

    /// <summary>
    /// Spawns attached to the owner at scale 1 and plays only the given range on the root Timeline;
    /// the effect is returned even when it has no Timeline.
    /// </summary>
    public static VisualEffect PlayRange(GameObject prefab, GameObject owner, WelreLia.Range range, GameObject source = null, uint flags = 0)
    {
        VisualEffect visualEffect = Play(prefab, owner, source, flags, 1f, null);
        if (visualEffect != null)
        {
            visualEffect.PlayRange(range);
        }
        return visualEffect;
    }


    /// <summary>
    /// Does nothing when the root has no Timeline.
    /// </summary>
    public void PlayRange(WelreLia.Range range)
    {
        Timeline timeLine = GetComponent<Timeline>();
        if (timeLine != null)
        {
            timeLine.PlayRange(range);
        }
    }


    // Stop the Animations -- including Timelines
    public void Stop(bool emittersOnly = false, bool debug = false)
    {
        // A Stop while any teardown is already in progress, including continue-and-kill, is
        // ignored.
        if (CheckFlags(Flag_Stopping))
        {
            return;
        }
        // Unless debug is set, an effect with VFX_AnimationEventControl or VFX_AnimatorControl in
        // its hierarchy, or reported by its Timelines, skips normal teardown. It is flagged for
        // continue-and-kill and sounds on root Timelines are killed. Update then drives those
        // components.
        if (debug != true)
        {
            VFX_AnimationEventControl[] continueAndKillEvents = this.GetComponentsTimeline<VFX_AnimationEventControl>();
            VFX_AnimatorControl[] animationControllerComponents = this.GetComponentsTimeline<VFX_AnimatorControl>();
            if (continueAndKillEvents.Length + animationControllerComponents.Length != 0)//requires Continue and Kill
            {
                ContinueAndKill();
                Timeline[] timelines = GetComponents<Timeline>();
                if (timelines.Length != 0)
                {
                    for (int i = 0; i < timelines.Length; i++)
                    {
                        timelines[i].KillAllPlayingSounds();
                    }
                }
                return;
            }
        }

        // From here the effect commits to one teardown path, chosen by whether Timelines sit on
        // the root object.
        m_flags = m_flags | Flag_Stopping;

        Timeline[] allTimelines = GetComponents<Timeline>();

        if (allTimelines.Length != 0)
        {
            m_flags = m_flags | Flag_StoppingTimeline;

            for (int i = 0; i < allTimelines.Length; i++)
            {
                if (emittersOnly)
                {
                    allTimelines[i].Stop();
                }
                else
                {
                    allTimelines[i].Kill();
                }
            }
        }
        else
        {
            // Without Timelines, emittersOnly lets live particles finish. The zombie bit and stop
            // time are recorded, each ParticleSystem is stopped with its children and sent OnStop,
            // and Update polls until nothing is alive. Otherwise the object goes straight back to
            // the pool.
            if (emittersOnly)
            {
                m_flags = m_flags | Flag_ZombieParticles;
                m_ZombieTime = Time.time;
            }

            if (CheckFlags(Flag_ZombieParticles))
            {
                ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem ps in particles)
                {
                    ps.Stop(true);
                    ps.SendMessage("OnStop", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                PrefabPoolManager.Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Sets the stopping bits only; the components are driven from Update, and later Stop calls
    /// return early.
    /// </summary>
    public void ContinueAndKill()
    {
        m_flags |= Flag_Stopping | Flag_ContinueAndKill;
    }

    bool CheckFlags(uint flag)
    {
        return (m_flags & flag) != 0;
    }

    void Update()
    {
        // Re-disables renderers every frame while hidden, which also catches renderers switched
        // back on by other components after SetRenderState ran; inactive children are not
        // included.
        if (!m_RenderStateActive)
        {
            var renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = m_RenderStateActive;
            }
        }

        if (CheckFlags(Flag_Stopping))
        {
            // Timeline teardown returns the object to the pool once the root has no Timeline
            // components left.
            if (CheckFlags(Flag_StoppingTimeline))
            {
                Timeline[] allTimelines = GetComponents<Timeline>();

                if (allTimelines.Length == 0)
                {
                    PrefabPoolManager.Destroy(gameObject);
                }
            }
            else if (CheckFlags(Flag_ZombieParticles))
            {
                // Trails count as alive until their own time has passed since the stop. Stopped at
                // 10.0 with a 0.5 s trail, the object stays until the first frame where Time.time
                // reaches 10.5.
                bool anyStillAlive = false;

                ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem p in particles)
                {
                    anyStillAlive |= p.IsAlive();
                    break;
                }
                TrailRenderer[] trailRenderers = GetComponentsInChildren<TrailRenderer>();
                float time = Time.time;
                for (int i = 0; i < trailRenderers.Length; i++)
                {
                    if (time < m_ZombieTime + trailRenderers[i].time)
                    {
                        anyStillAlive = true;
                        break;
                    }
                }

                if (!anyStillAlive)
                {
                    PrefabPoolManager.Destroy(gameObject);
                }
            }
            else if (CheckFlags(Flag_ContinueAndKill))
            {
                VFX_AnimationEventControl[] continueAndKillEvents = this.GetComponentsTimeline<VFX_AnimationEventControl>();
                foreach (VFX_AnimationEventControl continueAndKill in continueAndKillEvents)
                {
                    continueAndKill.DoContinue(false);
                }
                VFX_AnimatorControl[] animationControllerComponents = this.GetComponentsTimeline<VFX_AnimatorControl>();
                foreach (VFX_AnimatorControl animationControllerComponent in animationControllerComponents)
                {
                    animationControllerComponent.DoDespawn();
                }
            }
        }
    }

    /// <summary>
    /// GetComponentsInChildren includes components on this object, so root Timelines receive the
    /// target too.
    /// </summary>
    void UpdateTarget()
    {
        if (m_Target != null)
        {
			VFXTargetBase[] allVFXTargets = this.GetComponentsInChildren<VFXTargetBase>();

            foreach (VFXTargetBase vfxtarget in allVFXTargets)
            {
                vfxtarget.Target = m_Target;
            }

			Timeline[] allTimelines = this.GetComponentsInChildren<Timeline>();

			foreach(Timeline timeline in allTimelines)
			{
				timeline.Target =m_Target;
			}
        }
        else if (m_Target)
        {
            Logging.Logger.Error<GameLog>(GameLog.VISUAL_EFFECT, "VisualEffect: target has been set to null!! visualEffect=" + gameObject.name);
        }
    }

    /// <summary>
    /// Collects T from this object and its children, then appends whatever each Timeline in the
    /// hierarchy reports through its own GetComponentsTimeline. Stop and RequiresContinueAndKill
    /// test the combined length.
    /// </summary>
    public T[] GetComponentsTimeline<T>() where T : Component
    {
        if (gameObject == null)
        {
            Logging.Logger.Error<GameLog>(GameLog.VISUAL_EFFECT, "VisualEffect.GetComponentsTimeline: gameObject is null!!");
        }

        List<T> typeList = new List<T>();

        typeList.AddRange(GetComponentsInChildren<T>());

        Timeline[] allTimelines = GetComponentsInChildren<Timeline>();

        foreach (Timeline timeline in allTimelines)
        {
            typeList.AddRange(timeline.GetComponentsTimeline<T>());
        }

        return typeList.ToArray();
    }
    /// <summary>
    /// Registers only when the manager already exists. It also clears state left from a previous
    /// pooled run: the target, zombie time and hidden renderers.
    /// </summary>
    void OnEnable()
    {
        if (RegistrySingleton<VisualEffectManager>.isInstantiated)
        {
            RegistrySingleton<VisualEffectManager>.instance.AddVisualEffect(this);
        }
        m_Target = null;

        SetRenderState(true);
        m_RenderStateActive = true;

        m_ZombieTime = 0;
    }

    /// <summary>
    /// Lights are switched off once, at Start, when quality settings disallow them; this component
    /// never turns them back on.
    /// </summary>
    void Start()
    {
        if (ExtendedQualitySettings.QualityManager.AreLightsAllowed() == false)
        {
            Light[] lights = GetComponentsInChildren<Light>();

            foreach (Light light in lights)
            {
                if (light.enabled)
                {
                    light.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// After OnApplicationQuit, removal from the manager is skipped. Clearing m_flags drops any
    /// teardown bits, so a pooled instance can be stopped again on its next use. Rendering stays
    /// hidden until OnEnable shows it.
    /// </summary>
    void OnDisable()
    {
        if (!CheckFlags(Flag_SupressErrors) && RegistrySingleton<VisualEffectManager>.isInstantiated)
        {
            RegistrySingleton<VisualEffectManager>.instance.RemoveVisualEffect(this);
        }

        m_flags = 0;
        SetRenderState(false);
    }

    void OnApplicationQuit()
    {
        m_flags |= Flag_SupressErrors;
    }

    /// <summary>
    /// Animations on objects that also carry VFX_AnimationEventControl keep their own speeds;
    /// particles and Timelines all take the new speed.
    /// </summary>
    public void SetPlaybackSpeed(float playbackSpeed)
    {
        ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in particles)
        {
            ps.playbackSpeed = playbackSpeed;
        }

        Animation[] animationComponents = this.GetComponentsInChildren<Animation>();
        foreach (Animation anim in animationComponents)
        {
            VFX_AnimationEventControl eventController = anim.gameObject.GetComponent<VFX_AnimationEventControl>();

            if (eventController == null)
            {
                foreach (AnimationState animState in anim)
                {
                    animState.speed = playbackSpeed;
                }
            }
        }

        Timeline[] allTimelines = this.GetComponentsInChildren<Timeline>();
        foreach (Timeline timeline in allTimelines)
        {
            timeline.SetPlaybackSpeed(playbackSpeed);
        }
    }

    public bool GetRenderState()
    {
        return m_RenderStateActive;
    }

    /// <summary>
    /// Particle GameObjects are toggled with inactive ones included, so a later call with true
    /// reactivates the ones an earlier false turned off.
    /// </summary>
    public void SetRenderState(bool active)
    {
        m_RenderStateActive = active;
        Timeline[] allTimelines = this.GetComponentsInChildren<Timeline>();
        for (int i = 0; i < allTimelines.Length; i++)
        {
            allTimelines[i].SetRenderState(active);
        }

        GameObjectExtensions.SetRenderState(this.gameObject, active);

        ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].gameObject.SetActive(active);
        }
    }

    public void OverrideRange(float worldRange)
    {
        Timeline[] allTimelines = this.GetComponentsInChildren<Timeline>();
        for (int i = 0; i < allTimelines.Length; i++)
        {
            allTimelines[i].OverrideRange(worldRange);
        }
    }

    /// <summary>
    /// The same test Stop uses to choose continue-and-kill, though Stop skips it when debug is set.
    /// </summary>
    public bool RequiresContinueAndKill()
    {
        VFX_AnimationEventControl[] continueAndKillEvents = this.GetComponentsTimeline<VFX_AnimationEventControl>();
        VFX_AnimatorControl[] animationControllerComponents = this.GetComponentsTimeline<VFX_AnimatorControl>();
        if (continueAndKillEvents.Length + animationControllerComponents.Length != 0)
            return true;
        return false;
    }
}
