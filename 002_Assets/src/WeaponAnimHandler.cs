using System.Collections.Generic;
using Logging;
using UnityEngine;

// Used by WeaponManager to handle animations on a weapon.
public class WeaponAnimHandler : MonoBehaviour
{
    AnimationController m_AnimationController = null;

    // Weapon data.
    WeaponData m_WeaponData = null;

    // Weapon index.
    int m_WeaponIndex = 0;

    // Cached weapon info.
    CachedWeaponAttachInfo m_CachedWeaponAttachInfo;

    // Proxy control info.
    PlayerControlProxy m_PlayerControlProxy = null;

    // Internal logic flags.
    public enum Flags
    {
        /// <summary>
        /// Bit values, though the code only ever assigns one flag at a time.
        /// </summary>
        Spawning = 0x0001,
        Despawning = 0x0002
    }

    Flags m_Flags;

    // Time.
    float m_Time;

    // Whether loops.
    bool m_HasLoopingFireAnim = false;

    public bool HasLoopingFireAnim()
    {
        return m_HasLoopingFireAnim;
    }

    bool IsSpawning()
    {
        return (m_Flags & Flags.Spawning) != 0;
    }

    bool IsDespawning()
    {
        return (m_Flags & Flags.Despawning) != 0;
    }

    private delegate void HandleAnim();

    // Mapping of actual method handlers for each animation.
    // The value can be null in case the animation handler does not change any state, see RegisterAnimationHandlers.
    Dictionary<string, HandleAnim> m_AnimationHandlers = new Dictionary<string, HandleAnim>();

    /// <summary>
    /// Add throws on a duplicate key, so this must run only once per instance; each Init path calls
    /// it once.
    /// </summary>
    void RegisterAnimationHandlers()
    {
        // "Generic" weapon animations (which all weapons have).
        m_AnimationHandlers.Add("Spawn", HandleSinglePlayAnim);
        m_AnimationHandlers.Add("Idle", HandleIdle);
        m_AnimationHandlers.Add("IdleExtra", HandleSinglePlayAnim);
        m_AnimationHandlers.Add("Fire", HandleSinglePlayAnim);
        m_AnimationHandlers.Add("FireLoop", HandleDoNothing);
        m_AnimationHandlers.Add("Special", HandleSinglePlayAnim);
        m_AnimationHandlers.Add("Charge", HandleDoNothing);
        m_AnimationHandlers.Add("ChargeLoop", HandleDoNothing);
        m_AnimationHandlers.Add("Equipment", HandleSinglePlayAnim);

        // Hangar weapon animations (which only certain weapons have).
        m_AnimationHandlers.Add("HangarWoundedToIdle", null);
        m_AnimationHandlers.Add("HangarWounded", null);
        m_AnimationHandlers.Add("HangarIdle", null);
        m_AnimationHandlers.Add("HangarIdleExtra1", null);
        m_AnimationHandlers.Add("HangarIdleExtra2", null);
        m_AnimationHandlers.Add("HangarIdleExtra3", null);
        m_AnimationHandlers.Add("HangarR2V", null);
        m_AnimationHandlers.Add("HangarV2R", null);
        m_AnimationHandlers.Add("Fanfare", null);
    }

    void Start()
    {
        
    }

    /// <summary>
    /// m_WeaponIndex selects which of the two slots in the cached info is used. With null weapon
    /// data the weapon stays hidden and has no controller, so Update must not run on it.
    /// </summary>
    public void Init(WeaponData weaponData, int weaponIndex, CachedWeaponAttachInfo cachedWeaponInfo)
    {
        // Cached info.
        m_CachedWeaponAttachInfo = cachedWeaponInfo;

        // Weapon data.
        m_WeaponIndex = weaponIndex;
        m_WeaponData = weaponData;

        // Hide the weapon at first.
        SetVisibility(false);

        // SetVisibility above already needs m_CachedWeaponAttachInfo set, which is why that
        // assignment comes first.
        if (m_WeaponData == null)
        {
            return;
        }

        // Animation controller.
        m_AnimationController = gameObject.AddComponent<AnimationController>();
        m_AnimationController.m_AnimationTables = m_WeaponData.m_WeaponAttachInfo[m_WeaponIndex].m_WeaponAnimTables;
        m_AnimationController.m_AnimationList = m_WeaponData.m_WeaponAttachInfo[m_WeaponIndex].m_WeaponAnimList;
        m_AnimationController.m_ObjectTag = "RobotWeapon";

        // Add all our meshes here.
        m_AnimationController.Init(gameObject, true);

        // Cache additional weapon info.
        // We don't check IsLoopingAnim here because the return of it can change between, for instance,
        // FireOpen and FireHold. For instance, the Incinerator-FireHold has a looping animation, but
        // ultimately we don't want to create an anim source for it, because we use the medium rip sound
        // and the loop is handled by WeaponVFX.cs.
        m_HasLoopingFireAnim = m_AnimationController.HasAnim("FireLoop");
        
        // Additional initialization.
        RegisterAnimationHandlers();
        m_Flags = Flags.Spawning;
        m_Time = Time.time;
    }

    public void InitForHangar(AnimationDataTable[] animationDataTables, AnimationData[] animationDataList, CachedWeaponAttachInfo cachedWeaponInfo)
    {
        // Cached info.
        m_CachedWeaponAttachInfo = cachedWeaponInfo;

        // Weapon data
        SetVisibility(true);

        // Animation controller.
        m_AnimationController = gameObject.AddComponent<AnimationController>();
        m_AnimationController.m_AnimationTables = animationDataTables;
        m_AnimationController.m_AnimationList = animationDataList;
        m_AnimationController.m_ObjectTag = "RobotWeapon";
        m_AnimationController.Init(gameObject, true);

        RegisterAnimationHandlers();
        // Hangar weapons skip the spawn delay; Update still reads m_WeaponData for despawn, which
        // is null on this path.
        m_Flags = 0;
        m_Time = Time.time;
    }

    public void Despawn()
    {
        m_Flags = Flags.Despawning;
        m_Time = Time.time;
    }

    public void DespawnImmediate()
    {
        SetVisibility(false);
        Destroy(gameObject);
    }

    void SetVisibility(bool visible)
    {
        // Visibility meshes are toggled opposite to the weapon, so they show while the weapon is
        // hidden and hide once it is shown.
        for (int i = 0; i < m_CachedWeaponAttachInfo.m_VisibilityMeshes[m_WeaponIndex].Count; i++)
        {
            var obj = m_CachedWeaponAttachInfo.m_VisibilityMeshes[m_WeaponIndex][i];

            if (obj != null)
            {
                obj.SetActive(!visible);
            }
        }

        GameObjectExtensions.SetRenderState(gameObject, visible);
    }

    void Update()
    {
        float elapsed = Time.time - m_Time;

        if (IsSpawning())
        {
            // The weapon stays hidden until the spawn delay elapses, and stays hidden if a proxy
            // is cloaked; the Spawn animation plays either way.
            if (elapsed >= m_WeaponData.m_WeaponVisibilityInfo.m_SpawnDelay)
            {
                if (m_PlayerControlProxy == null || !m_PlayerControlProxy.IsCloaked())
                {
                    SetVisibility(true);
                }

                m_AnimationController.ForcePlayAnim("Spawn");
                m_Flags = 0;
            }

            // No animation handling takes place while spawning.
            return;
        }

        if (IsDespawning() && elapsed >= m_WeaponData.m_WeaponVisibilityInfo.m_DespawnDelay)
        {
            SetVisibility(false);
            Destroy(gameObject);
            return;
        }

        string animName;

        // Only layer 0 drives the state machine.
        if (m_AnimationController.GetAnimPlayingOnLayer(0, out animName))
        {
            if (m_AnimationHandlers.ContainsKey(animName))
            {
                if (m_AnimationHandlers[animName] != null)
                {
                    m_AnimationHandlers[animName]();
                }
            }
            else
            {
                Logger.Error(GameLog.PLAYER, "Missing weapon animation handler for " + animName);
            }
        }
    }

    void HandleDoNothing()
    {
        // Used for animations which do not change any state, but should not return to the idle state.
    }

    /// <summary>
    /// A one-shot animation returns to Idle once it finishes.
    /// </summary>
    void HandleSinglePlayAnim()
    {
        if (m_AnimationController.IsAnimFinishedOnLayer(0))
        {
            m_AnimationController.ForcePlayAnim("Idle");
        }
    }

    void HandleIdle()
    {
    }

    /// <summary>
    /// Speed -1 is passed straight through to the controller.
    /// </summary>
    public void PlayAnim(string animName, float speed = -1f)
    {
        m_AnimationController.ForcePlayAnim(animName, speed);
    }

    public bool HasAnim(string animName)
    {
        return m_AnimationController.HasAnim(animName);
    }

    public void SetPlayerControlProxy(PlayerControlProxy playerControlProxy)
    {
        m_PlayerControlProxy = playerControlProxy;
    }
}
