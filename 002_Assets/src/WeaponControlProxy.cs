/*
 * Drives the weapon visuals of a networked remote player. It reads the replicated
 * PlayerControlState flags and frame counters and turns them into animation speed, arm IK,
 * tracers, muzzle flashes, charge, cooling, melee, beam and impact effects. Start finds that state
 * through the NetworkUserProxy parent and gets the CombatEffect sibling. Update latches the
 * special-attack flag, runs animation handlers and applies weapon changes. LateUpdate then reads
 * the same state to run UpdateWeaponBehaviour, vehicle aiming and HandleBeamWeapon. Most effects
 * follow one per-side pattern (index 0 left, 1 right): start while a flag is set and cloak does
 * not hide the player, restart when the special-attack flag flips, stop when the flag clears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logging;

/// <summary>
/// Extends WeaponControl for remote players, overriding Start, Update, HandleWeaponChange,
/// OverheatFiring and GetCurrentTarget so they work from replicated state.
/// </summary>
public class WeaponControlProxy: WeaponControl
{
    /// <summary>
    /// Animation layer index passed to every layer query, speed change and snapshot in this class;
    /// the clips that the handlers and UpdateWeaponBehaviour inspect are read from it.
    /// </summary>
    const int UPPER_BODY_LAYER=2;
    
    /// <summary>
    /// Set through CurrentTarget, whose setter stops beam effects on change. Tracers aim at its
    /// collider centre, while beams and impacts aim at its Loc_TargetJoint child when that child
    /// exists.
    /// </summary>
    GameObject m_CurrentTarget              = null; // current weapon target
    /// <summary>
    /// Cache of the transform last returned by GetCurrentTarget: the target's Loc_TargetJoint
    /// child, or the target's own transform when that child is missing.
    /// </summary>
    Transform m_BeamTarget                  = null;
    
    /// <summary>
    /// Set through DefaultTargetDirection, whose setter also moves the inherited default target
    /// position along this direction.
    /// </summary>
    Vector3 m_DefaultTargetDirection        = Vector3.zero;

    /// <summary>
    /// Resolved once in Start from the NetworkUserProxy parent; it stays null when that lookup
    /// fails.
    /// </summary>
    NetworkUserProxyState m_NetworkUserProxyState;
    /// <summary>
    /// Replicated state whose m_StateFlags and tracer and muzzle frame fields drive
    /// UpdateWeaponBehaviour and HandleBeamWeapon. While it is null, LateUpdate skips
    /// UpdateWeaponBehaviour and HandleBeamWeapon stops all beams.
    /// </summary>
    PlayerControlState m_PlayerControlState;

    /// <summary>
    /// Plain storage behind MuzzlePosition and WeaponDirection; nothing else in this class reads
    /// these two fields.
    /// </summary>
    Vector3 m_MuzzlePosition;
    Vector3 m_WeaponDirection;

    /// <summary>
    /// IK state from the last call of HandleIKSnapshot, kept so a switch between aiming and
    /// non-aiming poses can be detected.
    /// </summary>
    bool m_IKState;

    /// <summary>
    /// Copy of the OVERHEAT_FIRING_FLAG bit, refreshed in LateUpdate and returned by
    /// OverheatFiring.
    /// </summary>
    bool m_OverheatFiring;

    /// <summary>
    /// Update copies m_SpecialAttack here before re-reading it. During the LateUpdate that follows,
    /// a mismatch between the two marks the frame a special attack started or ended, and the
    /// effects whose prefab depends on it are restarted.
    /// </summary>
    bool m_LastSpecialAttackState = false;
    bool m_SpecialAttack          = false;

    /// <summary>
    /// Toggles between 0 and 1 on each frame that fires at least one tracer. When it is 1,
    /// FireTracer is told to skip impacts, so every other tracer volley shows no impact.
    /// </summary>
    int m_LastTracerNoImpact = 0;

    /// <summary>
    /// Source of the rate modifier that HandleMeleeAttackCharge turns into playback speed. Start
    /// logs an error when it is missing, and the charge speed then stays at 1.
    /// </summary>
    CombatEffect m_CombatEffect;

    private delegate void HandleAnim();
    /// <summary>
    /// Maps the clip name playing on the upper-body layer to the method run for it on each Update;
    /// the entries come from RegisterAnimationHandlers.
    /// </summary>
    Dictionary<string, HandleAnim> m_AnimationHandlers = new Dictionary<string, HandleAnim>();

    private void RegisterAnimationHandlers()
    {
        // Called once from Start. Dictionary.Add throws on a repeated key, so calling this twice,
        // or listing a clip name twice, would fail. All five charge clips share one handler.
        m_AnimationHandlers.Add("Melee2HCG_Slash_AttackCharge", HandleMeleeAttackCharge);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_AttackCharge", HandleMeleeAttackCharge);
        m_AnimationHandlers.Add("Melee2HWG_Smash_AttackCharge", HandleMeleeAttackCharge);
        m_AnimationHandlers.Add("Melee2HWG_Stab_AttackCharge", HandleMeleeAttackCharge);
        m_AnimationHandlers.Add("MeleeH2H_Punch_AttackCharge", HandleMeleeAttackCharge);
    }

    private void HandleAnimation()
    {
        string playingAnim = null;
        // A handler runs only when the controller reports a clip on the layer; a clip name that is
        // not in the map, or is mapped to null, does nothing.
        if (m_PlayerControl.GetAnimationController().GetAnimPlayingOnLayer(UPPER_BODY_LAYER, out playingAnim))
        {
            if (m_AnimationHandlers.ContainsKey(playingAnim) && m_AnimationHandlers[playingAnim] != null)
            {
                m_AnimationHandlers[playingAnim]();
            }
        }
    }

    private void HandleMeleeAttackCharge()
    {
        // The speed is touched only while the charge clip is still running; once the clip
        // finishes, this handler changes nothing.
        if (!m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER))
        {
            float speedTime = 1.0f;

            if (m_CombatEffect)
            {
                // Turns the rate modifier into playback speed. Below 1 the shortfall is added, so
                // 0.8 gives 1.2 and 0 gives 2.0. At or above 1 the reciprocal is used, so 2.0
                // gives 0.5 and 1.0 leaves 1.0.
                float modifier = m_CombatEffect.CurrentRateModifier;
                if (modifier < 1)
                {
                    speedTime *= 1 + (1 - modifier);
                }
                else
                {
                    speedTime *= 1 / modifier;
                }
            }

            // The speed is written only when it differs from the current layer speed, so an
            // unchanged value is not set again each frame.
            if (m_PlayerControl.GetAnimationController().GetAnimSpeedOnLayer(UPPER_BODY_LAYER) != speedTime)
            {
                m_PlayerControl.GetAnimationController().SetAnimSpeedOnLayer(UPPER_BODY_LAYER, speedTime);
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        // Casts m_PlayerControl to PlayerControlProxy, as the rest of the class does; the cast
        // throws if this component sits on a player control of another type.
        m_GroundVehicleInterface.SetProxy(((PlayerControlProxy)m_PlayerControl).GroundVehicle);

        RegisterAnimationHandlers();

        NetworkUserProxy userProxy = GameObjectExtensions.GetComponentInParents<NetworkUserProxy>(gameObject, true); // Proxies only
        if (userProxy)
        {
            // Each link of this chain may be missing, and any gap leaves m_PlayerControlState
            // null, which turns off the state-driven effects.
            m_NetworkUserProxyState = userProxy.GetComponent<NetworkUserProxyState>();
            if (m_NetworkUserProxyState)
            {
                CharacterData charData = m_NetworkUserProxyState.Character;
                if (charData != null)
                {
                    m_PlayerControlState = charData.m_PlayerControlState;
                }
            }
        }

        m_CombatEffect = GetComponent<CombatEffect>();
        if (m_CombatEffect == null)
        {
            Logger.Error(GameLog.PLAYER, "WeaponControlProxy Start: failed to get CombatEffect");
        }

        // Both start false, so the first Update only sees a special-attack edge if the state
        // already reports one.
        m_LastSpecialAttackState = m_SpecialAttack = false;
    }

    protected override void Update()
    {
        base.Update();

        // The previous value must be saved before the flag is re-read; otherwise the edge checks
        // in UpdateWeaponBehaviour and HandleBeamWeapon would never see a change.
        m_LastSpecialAttackState = m_SpecialAttack;
        // False whenever the state object is missing.
        m_SpecialAttack = m_PlayerControlState != null && (m_PlayerControlState.m_StateFlags & PlayerControlState.STATE_SPECIAL_ATTACK_FLAG) != 0 ? true : false;

        HandleAnimation();

        // A requested index that differs from the current one triggers the switch; false marks it
        // as a change after the initial connect.
        if (m_RequestedWeaponIndex != m_CurrentWeaponIndex)
        {
            HandleWeaponChange(false);
        }
    }

    protected override void HandleWeaponChange(bool initialConnect = true)
    {
        // The base class performs the switch; afterwards each weapon's animation handler is
        // pointed at this proxy's player control.
        base.HandleWeaponChange(initialConnect);

        for (int i = 0; i < m_Weapons.Length; ++i)
        {
            if (m_Weapons[i].m_AnimHandler != null)
            {
                m_Weapons[i].m_AnimHandler.SetPlayerControlProxy((PlayerControlProxy)m_PlayerControl);
            }
        }

        if (((PlayerControlProxy)m_PlayerControl).IsCloaked())
        {
            m_PlayerControl.DisableAllRendering(); // hide the whole body / implants could be spawned.
        }
    }    

    public void ValidateWeaponMeshReplaceVisibility()
    {
        // Only hand-held weapon indices are processed; WEAPONINDEX_NONE and the vehicle weapon
        // return at once.
        if (m_CurrentWeaponIndex == WEAPONINDEX_NONE || m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
            return;

        // Up to two associated meshes per weapon are hidden; empty slots are skipped.
        for (int meshIndex = 0; meshIndex < 2; ++meshIndex)
        {
            // weapon in use by proxy, force replace mesh to invisible if necessary
            if (m_CachedWeaponAttachInfo[m_CurrentWeaponIndex].m_AssociatedMeshes[meshIndex])
            {
                GameObjectExtensions.SetRenderState(m_CachedWeaponAttachInfo[m_CurrentWeaponIndex].m_AssociatedMeshes[meshIndex], false);
            }
        }
    }
    
    // which weapon will only fire the tracer - not overkill.
    void FireTracer(int weapon, bool isSpecialAttack, bool noImpact = false)
    {
        // Draws at most one tracer for the given weapon side. A cloaked player draws none unless
        // firing broke the cloak, nothing is drawn during a weapon change, and a projectile prefab
        // that is not of Tracer type draws nothing.
        if (((PlayerControlProxy)m_PlayerControl).IsCloaked() && !((PlayerControlProxy)m_PlayerControl).IsCloakBrokenDueToWeaponsFire())
        {
            return;
        }

        if (m_DoingWeaponChange)
        {
            return;
        }

        bool isTracer = false;
        // The prefab is chosen for the special or the primary attack, so the two can differ in
        // whether they produce tracers.
        GameObject projectilePrefab = ProjectilePrefab(isSpecialAttack);
        if (projectilePrefab != null)
        {
            Projectile proj = projectilePrefab.GetComponent<Projectile>();
            if (proj != null && proj.m_Type == Projectile.Type.Tracer)
            {
                isTracer = true;
            }
        }

        if (!isTracer)
        {
            return;
        }

        Vector3 startPoint;
        // Vehicle weapons start from the vehicle's TargetB point. Hand weapons need both TargetA
        // and TargetB and start from TargetB; when either is missing, the call logs and returns.
        if (m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
        {
            if (m_GroundVehicleInterface == null)
            {
                Logger.Warning(GameLog.PLAYER, "WeaponControlProxy FireTracer m_GroundVehicleInterface is null");
                return;
            }

            startPoint = m_GroundVehicleInterface.WeaponTargetB(weapon);
        }
        else
        {
            if (m_Weapons == null || m_Weapons[weapon] == null)
            {
                Logger.Info(GameLog.PLAYER, "WeaponControlProxy FireTracer WeaponIndex: " + weapon + " m_Weapons is null");
                return;
            }
            
            if (m_Weapons[weapon].m_TargetA == null || m_Weapons[weapon].m_TargetB == null)
            {
                Logger.Info(GameLog.PLAYER, "WeaponControlProxy FireTracer WeaponIndex: " + weapon + " Weapon: " + m_PlayerInterface.GetBotData().m_WeaponData[weapon] + " missing TargetA and B parts");
                return;
            }

            startPoint = m_Weapons[weapon].m_TargetB.position;
        }

        Vector3 direction;
        // With a target, the tracer aims at the centre of its collider bounds. The vector is not
        // normalized here; FireTracers normalizes it for the range and turns it into a rotation.
        if (m_CurrentTarget != null && m_CurrentTarget.collider != null)
        {
            direction = m_CurrentTarget.collider.bounds.center - startPoint;
        }
        else
        {
            direction = m_PlayerControlState.m_TracerDirections[weapon]; // recall during begin fire ( on hold of in initial fire, the weapon fired state isn't valid on the UH.
        }

        // forceImpacts is always true from this call, which in the cone branch of FireTracers
        // selects the 1-in-10 roll for the direct-hit tracer.
        FireTracers(startPoint, direction, true, isSpecialAttack, noImpact);
    }

    void SetupMuzzleFlash(int weapon, bool isSpecialAttack = false)
    {
        // Same cloak gate as FireTracer: no flash while cloaked unless firing broke the cloak.
        if (((PlayerControlProxy)m_PlayerControl).IsCloaked() && !((PlayerControlProxy)m_PlayerControl).IsCloakBrokenDueToWeaponsFire())
        {
            return;
        }

        Vector3 muzzlePoint;
        Vector3 dir;
        // The flash sits at TargetB and points from TargetA toward TargetB; AlignToDir turns that
        // vector into the rotation MuzzleFlash receives.
        if (m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
        {
            muzzlePoint = m_GroundVehicleInterface.WeaponTargetB(weapon);
            dir = muzzlePoint - m_GroundVehicleInterface.WeaponTargetA(weapon);
        }
        else
        {
            muzzlePoint = m_Weapons[weapon].WeaponTargetB();
            dir = muzzlePoint - m_Weapons[weapon].WeaponTargetA();
        }


        MuzzleFlash(muzzlePoint, Vector3Extensions.AlignToDir(dir), weapon, isSpecialAttack);
    }

    void SetupBodyVFX(int a_BodyVFXLoc, bool isSpecialAttack = false)
    {
        // Same cloak rule as the muzzle flash; a_BodyVFXLoc is the side index 0 or 1 that
        // UpdateWeaponBehaviour passes.
        if (((PlayerControlProxy)m_PlayerControl).IsCloaked() && !((PlayerControlProxy)m_PlayerControl).IsCloakBrokenDueToWeaponsFire())
        {
            return;
        }

        BodyVFX(a_BodyVFXLoc, isSpecialAttack);
    }

    void HandleProxyIKRotations()
    {
        // Could be extrapolated to be used for all of the IK Proxy blending
        if (IsWeaponShoulderMounted())
        {
            // Applies the arm IK rotations stored on the proxy player control. Shoulder-mounted
            // weapons unpack them per side index, 0 from the left array and 1 from the right;
            // other weapons write them straight into each arm's IK limb.
            UnpackShoulderMountedRotations(0, ((PlayerControlProxy)m_PlayerControl).m_LeftArmIKBoneRotations);
            UnpackShoulderMountedRotations(1, ((PlayerControlProxy)m_PlayerControl).m_RightArmIKBoneRotations);
        }
        else
        {
            m_PlayerControl.LeftArmIK().IKLimb().UnpackIKBoneEulerAngles(((PlayerControlProxy)m_PlayerControl).m_LeftArmIKBoneRotations);
            m_PlayerControl.RightArmIK().IKLimb().UnpackIKBoneEulerAngles(((PlayerControlProxy)m_PlayerControl).m_RightArmIKBoneRotations);
        }
    }

    // Returns true if the IK state has changed, false otherwise
    bool HandleIKSnapshot(bool newIKState, bool forceSnap)
    {
        // Reports true only on the call where the IK state flips. On that call the upper-body
        // layer is snapshotted so the new pose blends from the current one, unless forceSnap is
        // true, which skips the snapshot; UpdateWeaponBehaviour passes isRecoilAnim there.
        if (m_IKState != newIKState)
        {
            if (!forceSnap)
            {
                m_PlayerControl.GetAnimationController().Snapshot(UPPER_BODY_LAYER);
            }
            m_IKState = newIKState;
            return true;
        }
        return false;
    }

    void UpdateWeaponBehaviour()
    {
        bool IS_RECOIL_ANIM = true;
        // Without weapon data the arms leave IK and no weapon effect is updated or stopped by this
        // method.
        if (m_CurrentWeaponData == null)
        {
            HandleIKSnapshot(false, false);
            return;
        }

        // lowerbodyInfo holds the UPPER_BODY_LAYER info; when it is null, neither aim nor recoil
        // is assumed and IK turns off.
        AnimationController.LayerInfo lowerbodyInfo = m_PlayerControl.GetAnimationController().GetAnimationLayerInfo(UPPER_BODY_LAYER);

        bool isAimAnim = false;
        bool isRecoilAnim = false;
        if (lowerbodyInfo != null)
        {
            // Equal to IsRecoilAnim() itself, since IS_RECOIL_ANIM is true.
            isRecoilAnim = lowerbodyInfo.m_AnimationData.IsRecoilAnim() == IS_RECOIL_ANIM;
            
            // Does play a aim animation, IK is enabled.
            if (lowerbodyInfo.m_AnimationData.IsAimAnim() || isRecoilAnim)
            {
                isAimAnim = true;
                // Clips flagged DisableAiming keep IK off until their clip time reaches
                // m_AimReblendTime. With a reblend time of 0.3, IK stays off at 0.2 and returns
                // from 0.3.
                if (lowerbodyInfo.m_AnimationData.DisableAiming())
                {
                    if (m_PlayerControl.GetAnimationController().GetAnimClipTime(lowerbodyInfo.m_ClipName, true) < lowerbodyInfo.m_AnimationData.m_AimReblendTime)
                    {
                        isAimAnim = false;
                    }
                }
            }            
        }

        // Snapshot, otherwise the recoil will not blend back to the on hand correctly, a blend from idle to aim was causing a strange effect for a few animations
        if (isRecoilAnim && !isAimAnim && lowerbodyInfo.m_AnimationData.IsRecoilAnim())
        {
            // lowerbodyInfo is non-null here because isRecoilAnim is true. When the layer has just
            // moved to a new clip index, the previous index is synced so this fires once per clip,
            // and aim is forced on for that frame.
            if (lowerbodyInfo.m_PreviousAnimIndex != lowerbodyInfo.m_AnimIndex)
            {
                lowerbodyInfo.SyncPreviousAnimIndex();
                isAimAnim = true;
            }
        }	

        bool ikstate = HandleIKSnapshot(isAimAnim, isRecoilAnim);

        int[] tracerFrame = new int[2];
        // Unpacks two per-side tracer counters from one replicated int: the left counter sits in
        // the low bits under its mask, and the right counter is shifted down by its offset and
        // then masked.
        tracerFrame[0] = m_PlayerControlState.m_TracerFrame & PlayerControlState.TRACER_FRAME_LEFT_MASK;
        tracerFrame[1] = (m_PlayerControlState.m_TracerFrame >> PlayerControlState.TRACER_FRAME_RIGHT_OFFSET) & PlayerControlState.TRACER_FRAME_RIGHT_MASK;
        // A stored count more than 128 above the incoming one is read as a wrapped counter rather
        // than a stale one. Stored 200 with incoming 5 gives 195 > 128, so it counts as new;
        // stored 12 with incoming 10 is ignored; equal values mean no new shot.
        const int OVERFLOW_FRAMES = 128;
        
        bool change = false;

        // The check also runs for the vehicle weapon, but tracers below fire only while aiming.
        // Counters advance only when a tracer fires, so a newer frame seen while not aiming can
        // still fire once aiming resumes.
        if (isAimAnim || m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
        {
            for (int weapon = 0; weapon < 2; weapon++)
            {
                bool hasTracerChanged = (m_TracerFrameCount[weapon] < tracerFrame[weapon] || (m_TracerFrameCount[weapon] - tracerFrame[weapon] > OVERFLOW_FRAMES));
                if (hasTracerChanged)
                {
                    change = true;
                    break;                     
                }
            }
        }

        if (isAimAnim)
        {
            // Arm rotations are applied on every aiming frame, whether or not a tracer fires.
            HandleProxyIKRotations();

            if (change)
            {
                // Tracer Different
                bool tracerHasChange = false;
                for (int weapon = 0; weapon < 2; weapon++)
                {
                    bool hasTracerChanged = (m_TracerFrameCount[weapon] < tracerFrame[weapon] || (m_TracerFrameCount[weapon] - tracerFrame[weapon] > OVERFLOW_FRAMES));
                    if (hasTracerChanged)
                    {
                        // The new frame is stored before firing so the same counter value fires
                        // only once.
                        m_TracerFrameCount[weapon] = tracerFrame[weapon];
                        FireTracer(weapon, m_SpecialAttack, (m_LastTracerNoImpact != 0));
                        tracerHasChange = true;
                    }
                }

                if (tracerHasChange)
                {
                    // Toggles between 0 and 1: from 0, ++ gives 1 and 1 % 2 is 1; from 1, ++ gives
                    // 2 and 2 % 2 is 0. FireTracer above received the value from before this
                    // toggle.
                    m_LastTracerNoImpact = ++m_LastTracerNoImpact % 2;
                }                
            }            
        }

        bool isCloaked = false;
        // Cloak only blocks attaching new effects; stopping depends on the flags alone, so effects
        // already running keep playing when the player cloaks while their flag stays set.
        if (((PlayerControlProxy)m_PlayerControl).IsCloaked() && !((PlayerControlProxy)m_PlayerControl).IsCloakBrokenDueToWeaponsFire())
        {
            isCloaked = true;
        }

        // Overheat Charge VFX
        GameObject pOverheatChargeVFX = OverheatChargePrefab(m_SpecialAttack);
        // Pattern for each flag-driven effect below. While the flag is set, a special-attack edge
        // stops the main and additional effects so they are rebuilt from the prefab for the new
        // state, and a missing effect is attached with its additions. When the flag clears, both
        // are stopped.
        if ((m_PlayerControlState.m_StateFlags & PlayerControlState.STATE_LEFT_OVERHEAT_CHARGE_FLAG) != 0)
        {
            if (m_SpecialAttack != m_LastSpecialAttackState)
            {
                StopVFX(ref m_VfxOverheatCharge, 0, true);
                StopVFXList(ref m_VfxOverheatChargeAdditional, 0, true);
            }

            if (m_VfxOverheatCharge[0] == null && !isCloaked)
            {
                AttachVFX(0, pOverheatChargeVFX, ref m_VfxOverheatCharge);
                AddAdditionalOverheatChargeVFX(0, m_SpecialAttack);
            }
        }
        else
        {
            StopVFX(ref m_VfxOverheatCharge, 0, true);
            StopVFXList(ref m_VfxOverheatChargeAdditional, 0, true);
        }

        // Right-side overheat charge, same rules at index 1.
        if ((m_PlayerControlState.m_StateFlags & PlayerControlState.STATE_RIGHT_OVERHEAT_CHARGE_FLAG) != 0)
        {
            if (m_SpecialAttack != m_LastSpecialAttackState)
            {
                StopVFX(ref m_VfxOverheatCharge, 1, true);
                StopVFXList(ref m_VfxOverheatChargeAdditional, 1, true);
            }

            if (!IsVFXActive(ref m_VfxOverheatCharge, 1) && !isCloaked)
            {
                AttachVFX(1, pOverheatChargeVFX, ref m_VfxOverheatCharge);
                AddAdditionalOverheatChargeVFX(1, m_SpecialAttack);
            }
        }
        else
        {
            StopVFX(ref m_VfxOverheatCharge, 1, true);
            StopVFXList(ref m_VfxOverheatChargeAdditional, 1, true);
        }

        // Cooling VFX
        pOverheatChargeVFX = CoolingPrefab(m_SpecialAttack);
        // Cooling reuses the prefab variable for the cooling prefab; its additions take no
        // special-attack argument.
        if ((m_PlayerControlState.m_StateFlags & PlayerControlState.STATE_LEFT_COOLING_FLAG) != 0)
        {
            if (m_SpecialAttack != m_LastSpecialAttackState)
            {
                StopVFX(ref m_VfxCooling, 0, true);
                StopVFXList(ref m_VfxCoolingAdditional, 0, true);
            }

            if (!IsVFXActive(ref m_VfxCooling, 0) && !isCloaked)
            {
                AttachVFX(0, pOverheatChargeVFX, ref m_VfxCooling);
                AddAdditionalCoolingVFX(0);
            }
        }
        else
        {
            StopVFX(ref m_VfxCooling, 0, true);
            StopVFXList(ref m_VfxCoolingAdditional, 0, true);
        }

        // Right-side cooling at index 1.
        if ((m_PlayerControlState.m_StateFlags & PlayerControlState.STATE_RIGHT_COOLING_FLAG) != 0)
        {
            if (m_SpecialAttack != m_LastSpecialAttackState)
            {
                StopVFX(ref m_VfxCooling, 1, true);
                StopVFXList(ref m_VfxCoolingAdditional, 1, true);
            }

            if (!IsVFXActive(ref m_VfxCooling, 1) && !isCloaked)
            {
                AttachVFX(1, pOverheatChargeVFX, ref m_VfxCooling);
                AddAdditionalCoolingVFX(1);
            }
        }
        else
        {
            StopVFX(ref m_VfxCooling, 1, true);
            StopVFXList(ref m_VfxCoolingAdditional, 1, true);
        }

        // MuzzleFlashVFX
        int[] muzzleFlashFrame = new int[2];
        // Muzzle counters are packed like the tracer counters, with their own masks and offset.
        muzzleFlashFrame[0] = m_PlayerControlState.m_MuzzleFrame & PlayerControlState.MUZZLE_FRAME_LEFT_MASK;
        muzzleFlashFrame[1] = (m_PlayerControlState.m_MuzzleFrame >> PlayerControlState.MUZZLE_FRAME_RIGHT_OFFSET) & PlayerControlState.MUZZLE_FRAME_RIGHT_MASK;
        // The firing bit starts at the left offset and is moved to the right offset at the end of
        // the first pass, so pass 0 tests the left bit and pass 1 the right bit.
        int state = (0x1 << PlayerControlState.MUZZLE_FRAME_WEAPON_FIRING_FRAME_LEFT_OFFSET);
        for (int weapon = 0; weapon < 2; weapon++)
        {
            if ((m_PlayerControlState.m_StateFlags & state) != 0)
            {
                if (m_SpecialAttack != m_LastSpecialAttackState)
                {
                    StopVFX(ref m_VfxMuzzleFlash, weapon, true);
                    StopVFXList(ref m_VfxMuzzleFlashAdditional, weapon, true);
                }
	            
                // Same newer-or-wrapped test as the tracers. A flash starts only on a new frame;
                // the firing bit only keeps it allowed, and clearing the bit stops it.
                if (m_MuzzleFrameCount[weapon] < muzzleFlashFrame[weapon] || (m_MuzzleFrameCount[weapon] - muzzleFlashFrame[weapon] > OVERFLOW_FRAMES))
                {
                    // stop VFX while creating new one
                    // otherwise the old one may overwrite the new one in some specific situation (very fast attack after the first one)
                    StopVFX(ref m_VfxMuzzleFlash, weapon, true);
                    StopVFXList(ref m_VfxMuzzleFlashAdditional, weapon, true);
                    // The frame is recorded before SetupMuzzleFlash, which returns early under
                    // cloak; a frame seen while cloaked is then consumed without a flash.
                    m_MuzzleFrameCount[weapon] = muzzleFlashFrame[weapon];
                    SetupMuzzleFlash(weapon, m_SpecialAttack);
                }
            }
            else
            {
                StopVFX(ref m_VfxMuzzleFlash, weapon, true);
                StopVFXList(ref m_VfxMuzzleFlashAdditional, weapon, true);
            }

            state = (0x1 << PlayerControlState.MUZZLE_FRAME_WEAPON_FIRING_FRAME_RIGHT_OFFSET);
        }

        // BodyVFXLeft
        state = (0x1 << PlayerControlState.BODY_VFX_WEAPON_LEFT_OFFSET);
        // Body effects are only started here; this method never stops them or restarts them on a
        // special-attack edge.
        if ((m_PlayerControlState.m_StateFlags & state) != 0)
        {
            if (!IsVFXActive(ref m_VfxBody, 0))
            {
                SetupBodyVFX(0, m_SpecialAttack);
            }
        }

        // BodyVFXRight
        state = (0x1 << PlayerControlState.BODY_VFX_WEAPON_RIGHT_OFFSET);
        if ((m_PlayerControlState.m_StateFlags & state) != 0)
        {
            if (!IsVFXActive(ref m_VfxBody, 1))
            {
                SetupBodyVFX(1, m_SpecialAttack);
            }
        }

        // Melee Attack VFX
        GameObject meleeAttackVFXPrefab;
        // Special attacks use the Special melee prefab and others the Medium one, while the
        // additions below use Special or Light.
        if (m_SpecialAttack)
        {
            meleeAttackVFXPrefab = MeleeAttackVFXPrefab(MeleeAttackType.Special, m_SpecialAttack);
        }
        else
        {
            meleeAttackVFXPrefab = MeleeAttackVFXPrefab(MeleeAttackType.Medium, m_SpecialAttack);
        }

        state = (0x1 << PlayerControlState.MELEE_ATTACK_FRAME_LEFT_OFFSET);
        // Left melee effect at index 0, following the flag pattern above.
        if ((m_PlayerControlState.m_StateFlags & state) != 0)
        {
            if (m_SpecialAttack != m_LastSpecialAttackState)
            {
                StopVFX(ref m_VfxMelee, 0, true); // index 0 because MeleVFX in the Light attack does not turn off.
                StopVFXList(ref m_VfxMeleeAdditional, 0, true);
            }

            if (!IsVFXActive(ref m_VfxMelee, 0) && !isCloaked)
            {
                AttachVFX(0, meleeAttackVFXPrefab, ref m_VfxMelee);
                if (m_SpecialAttack)
                {
                    AddAdditionalMeleeVFX(MeleeAttackType.Special, 0, m_SpecialAttack);
                }
                else
                {
                    AddAdditionalMeleeVFX(MeleeAttackType.Light, 0, m_SpecialAttack);
                }
            }
        }
        else
        {
            StopVFX(ref m_VfxMelee, 0, true);
            StopVFXList(ref m_VfxMeleeAdditional, 0, true);
        }

        state = (0x1 << PlayerControlState.MELEE_ATTACK_FRAME_RIGHT_OFFSET);
        // Right melee effect at index 1.
        if ((m_PlayerControlState.m_StateFlags & state) != 0)
        {
            if (m_SpecialAttack != m_LastSpecialAttackState)
            {
                StopVFX(ref m_VfxMelee, 1, true);
                StopVFXList(ref m_VfxMeleeAdditional, 1, true);
            }

            if (!IsVFXActive(ref m_VfxMelee, 1) && !isCloaked)
            {
                AttachVFX(1, meleeAttackVFXPrefab, ref m_VfxMelee);
                if (m_SpecialAttack)
                {
                    AddAdditionalMeleeVFX(MeleeAttackType.Special, 1, m_SpecialAttack);
                }
                else
                {
                    AddAdditionalMeleeVFX(MeleeAttackType.Light, 1, m_SpecialAttack);
                }
            }
        }
        else
        {
            StopVFX(ref m_VfxMelee, 1, true);
            StopVFXList(ref m_VfxMeleeAdditional, 1, true);
        }

        // FullyChargedVFX
        GameObject fullyCharged = FullyChargedPrefab(m_SpecialAttack);
        // Fully charged effect per side with the same pattern; the prefab is picked once for both
        // sides.
        if ((m_PlayerControlState.m_StateFlags & PlayerControlState.STATE_LEFT_WEAPON_FULLY_CHARGED_FLAG) != 0)
        {
            if (m_SpecialAttack != m_LastSpecialAttackState)
            {
                StopVFX(ref m_VfxFullyCharged, 0, true);
                StopVFXList(ref m_VfxFullyChargedAdditional, 0, true);
            }

            if (!IsVFXActive(ref m_VfxFullyCharged, 0) && !isCloaked)
            {
                AttachVFX(0, fullyCharged, ref m_VfxFullyCharged);
                AddAdditionalFullyChargedVFX(0, m_SpecialAttack);
            }
        }
        else
        {
            StopVFX(ref m_VfxFullyCharged, 0, true);
            StopVFXList(ref m_VfxFullyChargedAdditional, 0, true);
        }

        if ((m_PlayerControlState.m_StateFlags & PlayerControlState.STATE_RIGHT_WEAPON_FULLY_CHARGED_FLAG) != 0)
        {
            if (m_SpecialAttack != m_LastSpecialAttackState)
            {
                StopVFX(ref m_VfxFullyCharged, 1, true);
                StopVFXList(ref m_VfxFullyChargedAdditional, 1, true);
            }

            if (!IsVFXActive(ref m_VfxFullyCharged, 1) && !isCloaked)
            {
                AttachVFX(1, fullyCharged, ref m_VfxFullyCharged);
                AddAdditionalFullyChargedVFX(1, m_SpecialAttack);
            }
        }
        else
        {
            StopVFX(ref m_VfxFullyCharged, 1, true);
            StopVFXList(ref m_VfxFullyChargedAdditional, 1, true);
        }
    }

    void LateUpdate()
    {
        // Unity runs LateUpdate after all Update calls of a frame, so the special-attack pair
        // latched in Update belongs to this same frame.
        if (m_PlayerControlState != null)
        {
            // Refreshed just before UpdateWeaponBehaviour; without state it keeps its last value.
            m_OverheatFiring = (m_PlayerControlState.m_StateFlags & PlayerControlState.OVERHEAT_FIRING_FLAG) != 0 ? true : false;
            UpdateWeaponBehaviour();
        }
        // Runs with or without state: vehicle aiming needs only the current target, and
        // HandleBeamWeapon stops beams itself when state is null.
        HandleVehicleWeaponAiming();
        HandleBeamWeapon();
    }

    private void HandleVehicleWeaponAiming()
    {
        if (m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
        {
            // The target is passed on every frame, including null when there is none.
            m_GroundVehicleInterface.SetWeaponTarget(m_CurrentTarget);
        }
    }
    
    [RPC]
    void FirePlayerProjectile(int a_WeaponIndex, int a_ModIndex, float a_Time, bool a_bSpecialAttack, Vector3 startPos, Quaternion direction, RPCHomingInfo a_RPCHomingInfo)
    {        
        // Remote call that launches a projectile on this proxy from the given start position and
        // rotation; the debug block only logs.
        if (m_DebugProjectiles)
        {
            Logger.Info(GameLog.PLAYER, "FirePlayerProjectile viewID: " + uLink.NetworkView.Get(gameObject).viewID + " WeaponIndex: " + a_WeaponIndex + " ModuleIndex: " + a_ModIndex + " bSpecialAttack: " + a_bSpecialAttack + " StartPos: " + startPos + " Direction: " + direction);
            if (a_RPCHomingInfo != null)
            {
                Logger.Info(GameLog.PLAYER, "RPCHomingInfo viewID: " + a_RPCHomingInfo.m_ViewID + " m_HomingCapability: " + a_RPCHomingInfo.m_HomingCapability);
            }
        }

        HomingInfo homingInfo = null;
        // A homing shot is built only when capability is above zero. If its target cannot be
        // resolved, the method returns and no projectile is launched.
        if (a_RPCHomingInfo.m_HomingCapability > 0.0f)
        {
            homingInfo = new HomingInfo(a_RPCHomingInfo);
            if (homingInfo.m_Target == null) // RpcHoming target is null, project fires at previous target's position with no acquire locking
            {
                return;
            }
        }

        if (m_PlayerInterface == null)
        {
            Logger.Info(GameLog.PLAYER, "WeaponControlProxy FirePlayerProjectile m_PlayerInterface is null, unable to continue.");
            return;
        }

        // The module uid comes from the special or the primary module list at the given weapon and
        // module indices in the bot data.
        int uid = 0;
        if (a_bSpecialAttack)
        {
            uid = m_PlayerInterface.GetBotData().m_WeaponData[a_WeaponIndex].m_SpecialModuleData[a_ModIndex].m_uid;
        }
        else
        {
            uid = m_PlayerInterface.GetBotData().m_WeaponData[a_WeaponIndex].m_PrimaryModuleData[a_ModIndex].m_uid;
        }

        Projectile.Launch(gameObject, a_WeaponIndex, m_PlayerInterface.GetBotData().m_WeaponData[a_WeaponIndex], startPos, direction, uid, a_bSpecialAttack, 0, 0.0f, 1.0f, 1.0f, m_DisableProjectileVFX, null, homingInfo);
        // The vehicle fire animation call follows every launched shot, whatever the weapon index.
        m_GroundVehicleInterface.PlayVehicleWeaponFireAnim();
    }

    #region iFire properties 

    // This alleviate indirect access to the weapon control and simplifies proxy interface
    public Vector3 DefaultTargetDirection
    {
        get { return m_DefaultTargetDirection; }
        // Setting the direction also moves m_DefaultTargetPosition 20 direction-lengths ahead of
        // this object: (0,0,1) from (5,0,0) gives (5,0,20). The direction is not normalized, so a
        // longer vector puts the point farther away.
        set { m_DefaultTargetDirection = value; m_DefaultTargetPosition = gameObject.transform.position + (m_DefaultTargetDirection * 20.0f); }
    }

    public GameObject CurrentTarget
    {
        get { return m_CurrentTarget; }
        set
        {
            // Only a real change stops the beams, so HandleBeamWeapon re-attaches them on the next
            // LateUpdate with the targeted or no-target prefab and the new joint; assigning the
            // same target keeps them running.
            if (m_CurrentTarget != value)
            {
                m_CurrentTarget = value;
                StopVFX(ref m_VfxBeam);
                StopVFXList(ref m_VfxBeamAdditional);
            }
        }
    }

    #endregion
    
    public void HandleBeamWeapon()
    {
        // A missing weapon, missing state or non-beam weapon stops all beam effects on every
        // frame.
        if (m_CurrentWeaponData == null || m_PlayerControlState == null || m_CurrentWeaponData.m_WeaponType != WeaponType.Beam)
        {
            StopVFX(ref m_VfxBeam);
            StopVFXList(ref m_VfxBeamAdditional);
            return;
        }

        bool isCloaked = false;
        if (((PlayerControlProxy)m_PlayerControl).IsCloaked() && !((PlayerControlProxy)m_PlayerControl).IsCloakBrokenDueToWeaponsFire())
        {
            isCloaked = true;
        }

        if (m_CurrentTarget != null)
        {
            // With a target, beams use the targeted prefab and AttachVFX with its extra true
            // argument; without one, the no-target prefab goes through AttachVFXConditional.
            GameObject beamPrefab = BeamPrefab(m_SpecialAttack);
            if ((m_PlayerControlState.m_StateFlags & PlayerControlState.ACTIVATE_BEAM_LEFT_MASK) != 0)
            {
                //Add SpecialAttack check so it can properly update the beam VFX from left to right
                if (m_SpecialAttack != m_LastSpecialAttackState)
                {
                    StopVFX(ref m_VfxBeam, 0, true);
                    StopVFXList(ref m_VfxBeamAdditional, 0, true);
                }

                if(!IsVFXActive(ref m_VfxBeam, 0) && !isCloaked)
                {                
                    AttachVFX(0, beamPrefab, ref m_VfxBeam, true);
                    AddAdditonalBeamVFX(0, m_SpecialAttack);
                }
            }
            else
            {
                StopVFX(ref m_VfxBeam, 0, true);
                StopVFXList(ref m_VfxBeamAdditional, 0, true);
            }

            if ((m_PlayerControlState.m_StateFlags & PlayerControlState.ACTIVATE_BEAM_RIGHT_MASK) != 0)
            {
                //Also check SpecialAttack status for right side beam VFX
                if (m_SpecialAttack != m_LastSpecialAttackState)
                {
                    StopVFX(ref m_VfxBeam, 1, true);
                    StopVFXList(ref m_VfxBeamAdditional, 1, true);
                }

                if (!IsVFXActive(ref m_VfxBeam, 1) && !isCloaked)
                { 
                    AttachVFX(1, beamPrefab, ref m_VfxBeam, true);
                    AddAdditonalBeamVFX(1, m_SpecialAttack);
                }
            }
            else
            {
                StopVFX(ref m_VfxBeam, 1, true);
                StopVFXList(ref m_VfxBeamAdditional, 1, true);
            }

            // Retargeting is skipped unless at least one main beam is running.
            if (!IsVFXActive(ref m_VfxBeam, 0) && !IsVFXActive(ref m_VfxBeam, 1))
            {
                return;
            }
            
            // update other other weapons target
            Transform target = GetCurrentTarget();
            // On each side, the main and additional beams follow the target joint, and during
            // special attacks the muzzle flash effects are retargeted too. GetCurrentTarget
            // searches the target's children by name on each call, so that search runs every frame
            // while a beam is active.
            for (int weapon = 0; weapon < 2; weapon++)
            {
                if (IsVFXActive(ref m_VfxBeam, weapon))
                {
                    m_VfxBeam[weapon].Target = target;
                }

                for (int j = 0; j < m_VfxBeamAdditional[weapon].Count; ++j)
                {
                    if (IsVFXActive(ref m_VfxBeamAdditional, weapon, j))
                    {
                        m_VfxBeamAdditional[weapon][j].Target = target;
                    }
                }

                if (m_SpecialAttack)
                {
                    if (IsVFXActive(ref m_VfxMuzzleFlash, weapon))
                    {
                        m_VfxMuzzleFlash[weapon].Target = target;
                    }

                    for (int j = 0; j < m_VfxMuzzleFlashAdditional[weapon].Count; ++j)
                    {
                        if (IsVFXActive(ref m_VfxMuzzleFlashAdditional, weapon, j))
                        {
                            m_VfxMuzzleFlashAdditional[weapon][j].Target = target;
                        }                        
                    }
                }
            }
        }
        else
        {
            // When there is no no-target prefab, nothing is attached or stopped here; beams aimed
            // at an earlier target were already stopped by the CurrentTarget setter.
            GameObject noTargetPrefab = BeamNoTargetPrefab(m_SpecialAttack);
            // Use no target vfx
            if (noTargetPrefab)
            {
                if ((m_PlayerControlState.m_StateFlags & PlayerControlState.ACTIVATE_BEAM_LEFT_MASK) != 0)
                {
                    //check SpecialAttack status first then activate no target beam vfx
                    if (m_SpecialAttack != m_LastSpecialAttackState)
                    {
                        StopVFX(ref m_VfxBeam, 0, true);
                        StopVFXList(ref m_VfxBeamAdditional, 0, true);
                    }

                    if (!IsVFXActive(ref m_VfxBeam, 0) && !isCloaked)
                    {
                        AttachVFXConditional(0, noTargetPrefab, ref m_VfxBeam);
                        AddAdditonalBeamNoTargetVFX(0, m_SpecialAttack);
                    }
                }
                else
                {
                    StopVFX(ref m_VfxBeam, 0, true);
                    StopVFXList(ref m_VfxBeamAdditional, 0, true);
                }

                if ((m_PlayerControlState.m_StateFlags & PlayerControlState.ACTIVATE_BEAM_RIGHT_MASK) != 0)
                {
                    if (m_SpecialAttack != m_LastSpecialAttackState)
                    {
                        StopVFX(ref m_VfxBeam, 1, true);
                        StopVFXList(ref m_VfxBeamAdditional, 1, true);
                    }

                    if (!IsVFXActive(ref m_VfxBeam, 1) && !isCloaked)
                    {
                        AttachVFXConditional(1, noTargetPrefab, ref m_VfxBeam);
                        AddAdditonalBeamNoTargetVFX(1, m_SpecialAttack);
                    }
                }
                else
                {
                    StopVFX(ref m_VfxBeam, 1, true);
                    StopVFXList(ref m_VfxBeamAdditional, 1, true);
                }
            }
        }
    }

    Vector3 GetVFXHitPoint()
    {
        Vector3 impactPoint;
        // The impact point is the target's Loc_TargetJoint child, or the target's root position;
        // the callers in this class only call this with a non-null target.
        Transform tr = GameObjectExtensions.FindChildTransformByName(m_CurrentTarget, "Loc_TargetJoint");
        if (tr != null)
        {
            impactPoint = tr.position;
        }
        else
        {
            impactPoint = m_CurrentTarget.transform.position;
        }
        return impactPoint;
    }

    public void Attack(Vector3 projPos, Vector3 axis)
    {
        // Beam and melee weapons spawn impact effects on the current target, and other weapon
        // types do nothing. An impact needs either the base impact prefab or module additions, and
        // a set target.
        if (m_CurrentWeaponData.m_WeaponType == WeaponType.Beam)
        {
            GameObject impactDecal;
            GameObject impactVFX = ImpactVFXPrefab(out impactDecal);

            GameObject[] additionalImpactVFXPrefabs = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, false);
            GameObject[] impactDecalAdditionalPrefabs = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, false);

            if ((impactVFX != null) || (additionalImpactVFXPrefabs != null))
            {                
                if (m_CurrentTarget != null)
                {
                    DoImpactVFX(impactVFX, additionalImpactVFXPrefabs, impactDecal, impactDecalAdditionalPrefabs, m_CurrentTarget, GetVFXHitPoint(), false);
                }
            }
        }
        else if (IsMeleeWeapon())
        {
            GameObject impactMeleeDecalNormal;
            GameObject impactMeleeVFXNormal = ImpactVFXPrefab(out impactMeleeDecalNormal);

            GameObject[] impactMeleeVFXaddNormal = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, false);
            GameObject[] impactMeleeDecaladdNormal = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, false);

            if ((impactMeleeVFXNormal != null) || (impactMeleeVFXaddNormal != null))
            {                
                if (m_CurrentTarget != null)
                {

                    // The trailing true marks the melee impact, where beams pass false.
                    DoImpactVFX(impactMeleeVFXNormal, impactMeleeVFXaddNormal, impactMeleeDecalNormal, impactMeleeDecaladdNormal, m_CurrentTarget, GetVFXHitPoint(), true);
                }
            }
        }
    }

    public void AttackSpecial(Vector3 projPos, Vector3 axis)
    {
        // Same as Attack, but asks for special-attack prefabs and module additions through the
        // true arguments.
        if (m_CurrentWeaponData.m_WeaponType == WeaponType.Beam)
        {
            GameObject impactDecal;
            GameObject impactVFX = ImpactVFXPrefab(out impactDecal, true);

            GameObject[] additionalImpactVFXPrefabs = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, true);
            GameObject[] impactDecalAdditionalPrefabs = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, true);

            if ((impactVFX != null) || (additionalImpactVFXPrefabs != null))
            {                
                if (m_CurrentTarget != null)
                {
                    DoImpactVFX(impactVFX, additionalImpactVFXPrefabs, impactDecal, impactDecalAdditionalPrefabs, m_CurrentTarget, GetVFXHitPoint(), false);
                }
            }
        }
        else if (IsMeleeWeapon())
        {
            GameObject impactMeleeDecalSpecial;
            GameObject impactMeleeVFXSpecial = ImpactVFXPrefab(out impactMeleeDecalSpecial, true);

            GameObject[] impactMeleeVFXaddSpecial = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, true);
            GameObject[] impactMeleeDecaladdSpecial = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, true);

            if ((impactMeleeVFXSpecial != null) || (impactMeleeVFXaddSpecial != null))
            {
                if (m_CurrentTarget != null)
                {

                    DoImpactVFX(impactMeleeVFXSpecial, impactMeleeVFXaddSpecial, impactMeleeDecalSpecial, impactMeleeDecaladdSpecial, m_CurrentTarget, GetVFXHitPoint(), true);
                }
            }
        }
    }
    
    void FireTracers(Vector3 start, Vector3 direction, bool forceImpacts = false, bool isSpecial = false, bool noImpact = false)
    {
        // All tracer visuals are skipped while weapon VFX are disabled.
        if (m_DisableWeaponVFX)
        {
            return;
        }

        int weaponUid = 0;
        if (isSpecial)
        {
            // Uses the uid of the currently selected module, so m_CurrentModuleIndex must be valid
            // for the chosen list.
            weaponUid = m_CurrentWeaponData.m_SpecialModuleData[m_CurrentModuleIndex].m_uid;
        }
        else
        {
            weaponUid = m_CurrentWeaponData.m_PrimaryModuleData[m_CurrentModuleIndex].m_uid;
        }

        Quaternion dir = Vector3Extensions.AlignToDir(direction);

        GameObject projectilePrefab = ProjectilePrefab(isSpecial);

        if (projectilePrefab != null)
        {
            Projectile projectile = projectilePrefab.GetComponent<Projectile>();
            if (projectile != null && projectile.m_Type == Projectile.Type.Tracer)
            {
                // Setup Projectile
                GameObject projectileVFX = ProjectileVFXPrefab();
                GameObject[] additionalProjVfx = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ProjectileVFXPrefab, m_CurrentWeaponIndex, false);

                GameObject impactDecal = null;
                GameObject[] additionalImpactVFXPrefabs = null;
                GameObject impactVFX = null;
                GameObject[] impactDecalAdditionalPrefabs = null;
                // With noImpact, the impact prefabs stay null and no impact effect is handed to
                // the projectile.
                if (!noImpact)
                {
                    impactDecal = ImpactVFXPrefab(out impactVFX);

                    additionalImpactVFXPrefabs = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, false);
                    impactDecalAdditionalPrefabs = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, false);
                }

                // The tracer length is the targeting range, cut to 0.5 short of the first hit that
                // ignores this object's faction. Range 50 with a hit 30 away gives 29.5; a hit
                // within 0.5 gives zero or less, and the full range is kept.
                float range = m_CurrentWeaponData.m_TargetingData.m_TargetingRange;
                Vector3 dest = start;
                dest += (direction.normalized * range);
                RaycastHit hitInfo;
                bool hit = PhysicsExtension.RaycastIgnoreFaction(start, dest, FactionProvider.GetFaction(gameObject, true), out hitInfo, false);
                if (hit)
                {
                    float newRange = (hitInfo.point - start).magnitude - 0.5f;
                    if (newRange < range && newRange > 0.0f)
                    {
                        range = newRange;
                    }
                }

                if (noImpact)   // disables the impact vfx on the ballistic tracer ( special case for mass fire occurence.
                {
                    hit = false;
                }

                // Non-cone weapons, and cones with at most one tracer per shot, launch a single
                // tracer; the range is passed as its speed.
                int projectileNum = m_CurrentWeaponData.m_ConeMaxTracersPerShot;
                if (projectileNum <= 1 || m_CurrentWeaponData.m_TargetingData.m_Type != TargetingData.TargetingType.Cone)
                {
                    float speed = range;
                    Projectile.Launch(gameObject, projectilePrefab, start, dir, speed, m_CurrentTarget, weaponUid, isSpecial, hit, projectileVFX, additionalProjVfx, impactDecal, additionalImpactVFXPrefabs, m_CurrentWeaponData, m_CurrentWeaponData.m_WeaponNamesForAudio, impactVFX, impactDecalAdditionalPrefabs);
                }
                else
                {
                    // Cone weapons roll 0 to 99 for a direct-hit tracer. Selector 4 accepts 25 of
                    // the 100 values and selector 10 accepts 10, so forceImpacts lowers the chance
                    // from 25% to 10%.
                    int selector = 4;
                    if (forceImpacts)
                    {
                        selector = 10;
                    }
                    int randEffect = UnityEngine.Random.Range(0, 100);

                    // strongest tracer with direct hit and impact ( player and proxies see this )
                    if (projectileNum != 0 && (randEffect % selector) == 0)
                    {                        
                        float speed = range;
                        Projectile.Launch(gameObject, projectilePrefab, start, dir, speed, m_CurrentTarget, weaponUid, isSpecial, hit, projectileVFX, additionalProjVfx, impactDecal, additionalImpactVFXPrefabs, m_CurrentWeaponData, m_CurrentWeaponData.m_WeaponNamesForAudio, null, null);
                        // The direct-hit tracer counts toward the total, so a cone of 6 yields one
                        // hit plus five spread tracers, or six spread tracers when the roll fails.
                        projectileNum--;
                    }

                    // weaker tracers outside fov with no impact vfx. visible by proxies ( + local player, maybe. ).
                    if (m_CurrentWeaponData.m_TargetingData.m_Type == TargetingData.TargetingType.Cone && projectileNum != 0)
                    {
                        for (; projectileNum > 0; --projectileNum)
                        {
                            Vector3 newEuler = dir.eulerAngles;
                            // Each spread tracer gets a random pitch and yaw within half the cone
                            // angle: a 30-degree cone deflects up to 15 degrees either way on both
                            // axes, with roll untouched.
                            float deflectionAngularMax = m_CurrentWeaponData.m_TargetingData.m_ConeAngle*0.5f;    
                            newEuler += new Vector3(UnityEngine.Random.Range(-deflectionAngularMax, deflectionAngularMax), UnityEngine.Random.Range(-deflectionAngularMax, deflectionAngularMax), 0);
                            Quaternion newDirection = new Quaternion();
                            newDirection.eulerAngles = newEuler;

                            // if target set for the opposite the spreads out.
                            if (m_CurrentTarget != null)
                            {
                                // With a target, spread tracers never report a hit, which leaves
                                // impacts to the direct tracer.
                                hit = false;
                            }

                            Projectile.LaunchTracerNoTarget(gameObject, projectilePrefab, start, newDirection, range, weaponUid, isSpecial, hit, projectileVFX, additionalProjVfx, impactDecal, additionalImpactVFXPrefabs, m_CurrentWeaponData, m_CurrentWeaponData.m_WeaponNamesForAudio, null, null);
                        }
                    }
                }
            }
        }
    }

    public Vector3 MuzzlePosition
    {
        get { return m_MuzzlePosition; }
        set { m_MuzzlePosition = value; }
    }

    public Vector3 WeaponDirection
    {
        get { return m_WeaponDirection; }
        set { m_WeaponDirection = value; }
    }

    public override bool OverheatFiring()
    {
        // The value is latched in LateUpdate, so callers during Update see the previous frame's
        // flag.
        return m_OverheatFiring;
    }

    public override Transform GetCurrentTarget()
    {
        // With no target, this logs a warning and returns null; HandleBeamWeapon only calls it
        // while a target is set.
        if (m_CurrentTarget == null)
        {
            Logger.Warning(GameLog.PLAYER, "no m_currentTarget in GetCurrentTarget() WeaponControlProxy");
            return null;
        }
        // The children are searched by name on every call and the result is cached in
        // m_BeamTarget; a missing joint is logged as an error and the root transform is used
        // instead.
        m_BeamTarget = GameObjectExtensions.FindChildTransformByName(m_CurrentTarget, "Loc_TargetJoint");
        
        if (m_BeamTarget == null)
        {
            Logger.Error(GameLog.PLAYER, "WeaponControlProxy - no 'Loc_TargetJoint' on current target (" + m_CurrentTarget + ") defaulting to transform position.");
            m_BeamTarget = m_CurrentTarget.transform;
        }
        return m_BeamTarget;
    }
}
