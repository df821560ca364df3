/*
 * Maps the parent HealthComponent's normalised health to a damage stage. It swaps which effect
 * objects, looping sounds, timelines and animation clips are active, and reports the stage to an
 * objective. Update computes the stage each frame, and ChangeStageTo acts only when the stage
 * differs from m_currentStage. Animation is driven only after ConstructionFinished sets
 * m_activated, and clips are installed once prefab assets are streamed in. OnDeath forces the
 * DISABLED stage; health must be above zero for Update to change stages again.
 */
using Logging;
using WelreLia;
using UnityEngine;
using Logger = Logging.Logger;
using UidUtils = WelreLia.UidUtils;
using Animation = UnityEngine.Animation;

/// <summary>
/// This component handles the different damage stages for structures
/// Responsible for playing timeline and activating appropriated gameobjects for each damage stage
/// </summary>
public class DamageStagesVFXComponent : MonoBehaviour
{
    /// <summary>
    /// IDLE and DISABLED sit below the zero-based damage indices, so a negative stage means "no
    /// damage effect".
    /// </summary>
    private const int IDLE = -1;
    private const int DISABLED = -2;
    /// <summary>
    /// Added to the stage when it is reported to the objective: DISABLED becomes 0, IDLE becomes 1,
    /// and damage index 0 becomes 2.
    /// </summary>
    private const int LEVEL_DESIGN_OFFSET = 2;

    public GameObject m_idle;
    public GameObject[] m_damageStates;
    public GameObject[] m_stateChangeMasking;
    public GameObject m_disabledEffect;
    public GameObject[] m_disableOnDisable;

    [Draggable(0)]
    public GameObject[] m_stateChangeMaskingTimelinePrefab;

    [Draggable(0)]
    public GameObject m_disabledEffectTimelinePrefab;

    [Draggable(0)]
    public GameObject m_repairTimelinePrefab;

    [Draggable(0)]
    public AnimationClip m_activationAnimation;

    [Draggable(0)]
    public AnimationClip m_idleAnimation;

    [Draggable(0)]
    public AnimationClip[] m_damageStatesAnimations;

    [Draggable(0)]
    public AnimationClip m_disabledAnimation;

    [ContentField]
    public int m_stateChangeObjective;

    /// <summary>
    /// The health value at which the damage VFX should play
    /// </summary>
    public float m_damageStateStartPercent = 0.75f;

    /// <summary>
    /// The sound loop to play when the base is active and idle
    /// </summary>
    [UIHint("", false)]
    public string m_idleSoundEffects;
    /// <summary>
    /// sounds looped per stage. currently expects 3 additional sounds to be specified, 1 for each stage
    /// </summary>
    [UIHint("", false)]
    public string[] m_stageSoundEffects;
    /// <summary>
    /// The sound to play when the base transitions between stages
    /// </summary>
    [UIHint("", false)]
    public string m_trasitionSoundEffects;

    private LoopingAudio loopingAudio;
    private Animation m_animation;
    private bool m_activated = false;
    private bool m_activating = false;

    public void Awake()
    {
        if ((loopingAudio = gameObject.GetComponent<LoopingAudio>()) == null)
        {
            loopingAudio = gameObject.AddComponent<LoopingAudio>();
            AudioRequire audioRequire = gameObject.GetComponent<AudioRequire>();
            loopingAudio.Init(audioRequire);
        }
    }

    void OnEnable()
    {
        // If assets are not loaded yet, OnPrefabAssetsStreamed installs the clips later.
        if (PrefabAssetStreamer.AssetsAreLoaded(this))
        {
            InstallAnimations();
        }
    }

    void OnPrefabAssetsStreamed()
    {
        InstallAnimations();
    }

    void InstallAnimations()
    {
        // Once an Animation is cached, later calls return here, so each clip is added only once.
        if (m_animation != null)
        {
            return;
        }

        m_animation = gameObject.GetComponent<Animation>();
        if (m_animation == null)
        {
            m_animation = gameObject.AddComponent<Animation>();
        }

        if (m_activationAnimation != null)
        {
            m_animation.AddClip(m_activationAnimation, m_activationAnimation.name);
        }

        if (m_idleAnimation != null)
        {
            m_animation.AddClip(m_idleAnimation, m_idleAnimation.name);
        }

        if (m_disabledAnimation != null)
        {
            m_animation.AddClip(m_disabledAnimation, m_disabledAnimation.name);
        }

        foreach (var m_damageStatesAnimation in m_damageStatesAnimations)
        {
            m_animation.AddClip(m_damageStatesAnimation, m_damageStatesAnimation.name);
        }

        // Animates even when off-screen, so stage clips keep their state while the structure is
        // not visible.
        m_animation.cullingType = AnimationCullingType.AlwaysAnimate;
    }

    private int m_currentStage = DISABLED;
    private HealthComponent m_healthComponent = null;

    private void Start()
    {
        // If no HealthComponent is found, the error is logged and Update never changes stage.
        m_healthComponent = gameObject.GetComponentInParents<HealthComponent>(true);

        if (m_healthComponent == null)
        {
            Logger.ErrorConcat(GameLog.GAME_COMPONENTS, "No Health Component found on: ", gameObject);
        }
    }

    private void UpdateAnimation(int stage)
    {
        // Nothing plays before ConstructionFinished or before the clips are installed, and the
        // activation clip is never interrupted.
        if (!m_activated || m_animation == null)
        {
            return;
        }

        if (m_activationAnimation != null && m_animation.IsPlaying(m_activationAnimation.name))
        {
            return;
        }

        // On the first call after activation, OnFinishActivating is broadcast from the
        // MOBAObjectComponent once, then the flag is cleared.
        if (m_activating)
        {
            MOBAObjectComponent mobaObjectComponent = gameObject.GetComponentInParents<MOBAObjectComponent>(true);
            if (mobaObjectComponent != null)
            {
                mobaObjectComponent.BroadcastMessage("OnFinishActivating", SendMessageOptions.DontRequireReceiver);
            }
            m_activating = false;
        }

        // IDLE and DISABLED both play the idle clip, restarted only if it is not already playing.
        if (stage < 0)
        {
            if (m_idleAnimation != null && !m_animation.IsPlaying(m_idleAnimation.name))
            {
                m_animation.PlayQueued(m_idleAnimation.name, QueueMode.PlayNow);
            }
            return;
        }

        // A stage past the end of the clip array plays nothing; for example, with 2 clips, stage 2
        // fails 2 < 3 and gets null.
        var aniStage = (m_damageStatesAnimations.GetLength(0) < stage + 1) ? null : m_damageStatesAnimations[stage];

        if (aniStage != null)
        {
            if (!m_animation.IsPlaying(aniStage.name))
            {
                m_animation.PlayQueued(aniStage.name, QueueMode.PlayNow);
            }
        }
    }

    private void ConstructionFinished(bool success)
    {
        Logger.Info(GameLog.GAME_COMPONENTS, "ConstructionFinished: " + success, gameObject);

        // When success is false, the activation clip plays first and the idle clip is queued
        // behind it. When success is true, idle starts at once and stops everything else.
        if (!success && m_animation != null && m_activationAnimation != null)
        {
            m_activated = m_animation.Play(m_activationAnimation.name, PlayMode.StopAll);
        }
        
        if (m_idleAnimation)
        {
            m_activating = true;
            if (success)
            {
                m_animation.Play(m_idleAnimation.name, PlayMode.StopAll);
            }
            else
            {
                m_animation.PlayQueued(m_idleAnimation.name, QueueMode.CompleteOthers);
            }
        }

        // Set unconditionally, so LateUpdate starts driving animations from here on.
        m_activated = true;
    }

    public void LateUpdate()
    {
        if (!m_activated)
        {
            return;
        }

        UpdateAnimation(m_currentStage);
    }

    void Update()
    {
        if (m_damageStates == null || m_healthComponent == null)
        {
            return;
        }

        float healthScale = m_healthComponent.GetNormalisedHealthValue();

        // Full health means idle. Health at or below zero changes nothing here; OnDeath handles
        // that.
        if (healthScale >= 1)
        {
            ChangeStageTo(IDLE, m_idle);
        }
        else if (healthScale > 0)
        {
            int state = CalcDestructionState(healthScale);

            if (state == 0)
            {
                ChangeStageTo(IDLE, m_idle);
                state = IDLE;
            }
            else
            {
                // Turns the 1-based result of CalcDestructionState into an array index. The bounds
                // checks give null when an array is shorter than the stage count.
                state--;
                var stage = (m_damageStates.GetLength(0) < state + 1) ? null : m_damageStates[state];
                var masking = (m_stateChangeMasking.GetLength(0) < state + 1) ? null : m_stateChangeMasking[state];
                var stateChangeMaskingTimelinePrefab = (m_stateChangeMaskingTimelinePrefab.GetLength(0) < state + 1) ? null : m_stateChangeMaskingTimelinePrefab[state];

                ChangeStageTo(state, stage, masking, stateChangeMaskingTimelinePrefab);
            }
            // Called with IDLE when the state is 0, because state is set to IDLE in the first
            // branch.
            UpdateAnimation(state);
        }
    }

    public void OnDeath(HealthAdjustInfo damageInfo)
    {
        // Switches to DISABLED with no masking, spawns the disabled timeline without a parent, and
        // then plays the disabled clip immediately.
        ChangeStageTo(DISABLED, m_disabledEffect, null, m_disabledEffectTimelinePrefab, true);

        // disables non Mesh Filter Based gameobjects while the base is destroyed
        if (m_disableOnDisable != null && m_disableOnDisable.Length > 0)
        {
            // These objects are turned off here, and nothing in this class turns them back on.
            foreach (var objToDisable in m_disableOnDisable)
            {
                if (objToDisable != null) { objToDisable.SetActive(false); }
            }
        }

        if (m_disabledAnimation)
        {
            m_animation.PlayQueued(m_disabledAnimation.name, QueueMode.PlayNow);
        }
    }

    /// <summary>
    /// this calculates the current state based on health value, number of damage states & the associated vfx for the state
    /// </summary>
    /// <param name="healthScale"></param>
    /// <returns></returns>
    private int CalcDestructionState(float healthScale)
    {
        // With one or no damage states this always returns 0, so such a structure stays idle until
        // death. With n states there are n+1 equal damage bands. For 3 states, health 0.9 gives
        // ceil(0.1*4)-1 = 0 (idle), 0.6 gives ceil(1.6)-1 = 1, 0.3 gives ceil(2.8)-1 = 2, and 0.1
        // gives ceil(3.6)-1 = 3.
        int numStates = m_damageStates.GetLength(0);
        if (numStates > 1)
        {
            numStates++;
            healthScale = 1.0f - Mathf.Clamp(healthScale, 0, 1); // Switch to damage scale
            int state = Mathf.CeilToInt(healthScale * numStates);

            // Damage of exactly 1 keeps the full band count instead of subtracting 1.
            if (healthScale < 1)
            {
                state--; // Because the Dead state starts at 0, whereas the first damage state starts at 1
            }
            state = Mathf.Clamp(state, 0, numStates);
            return state;
        }
        return 0;
    }

    private void ChangeStageTo(int state, GameObject toActivate, GameObject masking = null, GameObject prefab = null, bool disabling = false)
    {
        // Returning early means sounds, timelines and objectives fire only on a real stage change,
        // not on every Update.
        if (m_currentStage == state) // we're already in that stage
        {
            return;
        }

        // update stage sounds
        if (m_stageSoundEffects.Length > m_currentStage && m_currentStage > IDLE)
        {
            //stopping old sound
            loopingAudio.Remove(m_stageSoundEffects[m_currentStage]);
        }
        // Stage loops are swapped only for non-negative stages that have an entry in the array;
        // negative stages use the idle loop below.
        if (m_stageSoundEffects.Length > state && state > IDLE)
        {
            //starting new sound
            loopingAudio.Add(m_stageSoundEffects[state]);
        }

        // update idle sounds
        if (!StringUtils.IsNullOrWhiteSpace(m_idleSoundEffects))
        {
            //stop if we're leaving idle
            if (m_currentStage == IDLE)
            {
                loopingAudio.Remove(m_idleSoundEffects);
            }

            //start if entering idle
            if (state == IDLE)
            {
                loopingAudio.Add(m_idleSoundEffects);
            }
        }

        // add transition sound if appropriate
        if (!StringUtils.IsNullOrWhiteSpace(m_trasitionSoundEffects))
        {
            // Plays on every stage change, whether the structure is damaged, repaired or disabled.
            AudioManager.PostEvent(m_trasitionSoundEffects, Fabric.ActionType.PlaySound, gameObject);
        }

        // Everything is turned off first, leaving only what this call turns on afterwards.
        DisableAll();

        if (toActivate != null)
        {
            toActivate.SetActive(true);
        }

        // Worse damage, or a move to IDLE or DISABLED, shows masking and spawns the given
        // timeline. Moving to a lower damage index, such as 2 to 0, spawns the repair timeline
        // instead.
        if (m_currentStage < state || state < 0)
        {
            if (masking != null)
            {
                masking.SetActive(true);
            }

            if (prefab != null)
            {
                GameObject timeline = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
                // Disabling timelines are left unparented; other timelines become children owned
                // by this object.
                if (!disabling)
                {
                    timeline.transform.parent = transform;
                    timeline.GetComponent<Timeline>().owner = gameObject;
                }
            }
        }
        else if (m_repairTimelinePrefab != null)
        {
            GameObject timeline = Instantiate(m_repairTimelinePrefab, transform.position, transform.rotation) as GameObject;
            timeline.transform.parent = transform;
        }
        m_currentStage = state;
       
        // A valid objective id receives the stage plus LEVEL_DESIGN_OFFSET.
        if (UidUtils.IsUidValid(m_stateChangeObjective))
        {
            Objectives.SetObjective(m_stateChangeObjective, m_currentStage + LEVEL_DESIGN_OFFSET);
        }
    }

    private void DisableAll()
    {
        if (m_idle)
        {
            m_idle.SetActive(false);
        }

        foreach (var stage in m_damageStates)
        {
            if (stage) { stage.SetActive(false); }
        }

        foreach (var masking in m_stateChangeMasking)
        {
            if (masking) { masking.SetActive(false); }
        }

        if (m_disabledEffect) { m_disabledEffect.SetActive(false); }
    }
}
