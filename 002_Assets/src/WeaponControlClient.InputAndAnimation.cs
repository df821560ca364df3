/*
 * Client-side weapon input, aiming and upper-body animation for the player's weapons. HandleInput
 * turns fire presses into an attack request in m_AttackActioned, and HandleVehicleWeaponAiming
 * turns vehicle-weapon requests into queued pending projectiles. HandleAnimation looks up the clip
 * playing on the upper-body layer and runs the handler registered under its name, or HandleIdle
 * when that layer is empty. Most handlers first try CheckSpecialAttack, then CheckRangedAim, and
 * refresh m_WeaponReadyTimer. The Point methods rotate a transform so the weapon's muzzle line,
 * not the transform's forward axis, meets the target, blended by m_AimBlendMultiplier.
 */
using UnityEngine;
using System;

public partial class WeaponControlClient  : WeaponControl {

    /// <summary>
    /// Aims a bone so the muzzle line (m_TargetA toward m_TargetB) points at targetPos rather than
    /// the bone's forward axis. rotationAxis * rotationAngle is an extra local Euler offset. It is
    /// applied both after LookAt and to aimRotation, so the correction is measured in the same
    /// frame. A zero angle skips it.
    /// </summary>
    private void PointTransformAtTarget(int weaponIndex, Transform target, Vector3 targetPos, Vector3 rotationAxis, float rotationAngle) {
        // Kept so the final Lerp can blend from the pre-aim pose instead of replacing it outright.
        Quaternion originalRotation = target.rotation;
        target.LookAt(targetPos, Vector3.up);
        if(rotationAngle != 0.0f) {
            target.rotation *= Quaternion.Euler(rotationAxis * rotationAngle);
        }
        Vector3 origin = m_Weapons[weaponIndex].m_Origin.position;
        Vector3 targetA = m_Weapons[weaponIndex].m_TargetA.position;
        Vector3 targetB = m_Weapons[weaponIndex].m_TargetB.position;
        Vector3 intersection;
        // The target's range from the weapon origin, passed as the radius for the intersection
        // query.
        float distance = (origin - targetPos).magnitude;
        // The ray starts at TargetA relative to origin and runs along TargetA→TargetB. The result
        // is also relative to origin, which is why origin is added back on the next line.
        PhysicsExtension.RaySphereIntersection((targetA - origin), ((targetB - targetA).normalized), distance, out intersection);
        intersection += origin;
        Quaternion aimRotation = Quaternion.LookRotation(intersection - origin, Vector3.up);
        if(rotationAngle != 0.0f) {
            aimRotation *= Quaternion.Euler(rotationAxis * rotationAngle);
        }
        // The rotation from where the offset muzzle line points to where the bone was turned.
        // Multiplying it onto the bone compensates for the muzzle sitting off the bone's pivot.
        Quaternion correction = Quaternion.Inverse(aimRotation) * target.rotation;
        target.rotation *= correction;
        // m_AimBlendMultiplier weights the aim. 0 keeps the original pose, 1 gives the full aim,
        // and 0.5 gives half of the rotation from the original pose toward the aim.
        target.rotation = Quaternion.Lerp(originalRotation, target.rotation, m_AimBlendMultiplier);
    }

    /// <summary>
    /// Same muzzle-corrected aim as PointTransformAtTarget, with a fixed -90° roll about forward
    /// and then -90° about up. The same pair is applied to aimRotation so both rotations share the
    /// offset frame before the correction is taken.
    /// </summary>
    private void PointBazookaAtTarget(int weaponIndex, Transform target, Vector3 targetPos) {
        Quaternion originalRotation = target.rotation;
        target.LookAt(targetPos, Vector3.up);
        target.rotation *= Quaternion.Euler(Vector3.forward * -90.0f);
        target.rotation *= Quaternion.Euler(Vector3.up * -90.0f);
        Vector3 origin = m_Weapons[weaponIndex].m_Origin.position;
        Vector3 targetA = m_Weapons[weaponIndex].m_TargetA.position;
        Vector3 targetB = m_Weapons[weaponIndex].m_TargetB.position;
        Vector3 intersection;
        float distance = (origin - targetPos).magnitude;
        PhysicsExtension.RaySphereIntersection((targetA - origin), ((targetB - targetA).normalized), distance, out intersection);
        intersection += origin;
        Quaternion aimRotation = Quaternion.LookRotation(intersection - origin, Vector3.up);
        aimRotation *= Quaternion.Euler(Vector3.forward * -90.0f);
        aimRotation *= Quaternion.Euler(Vector3.up * -90.0f);
        Quaternion correction = Quaternion.Inverse(aimRotation) * target.rotation;
        target.rotation *= correction;
        target.rotation = Quaternion.Lerp(originalRotation, target.rotation, m_AimBlendMultiplier);
    }

    /// <summary>
    /// Rotates the weapon origin itself with a caller-given up vector. Unlike the other two, it
    /// applies the full correction with no blend toward the previous rotation.
    /// </summary>
    private void PointWeaponAtTarget(int weaponIndex, Vector3 targetPos, Vector3 up) {
        m_Weapons[weaponIndex].m_Origin.LookAt(targetPos, up);
        Vector3 origin = m_Weapons[weaponIndex].m_Origin.position;
        Vector3 targetA = m_Weapons[weaponIndex].m_TargetA.position;
        Vector3 targetB = m_Weapons[weaponIndex].m_TargetB.position;
        Vector3 intersection;
        float distance = (origin - targetPos).magnitude;
        PhysicsExtension.RaySphereIntersection((targetA - origin), ((targetB - targetA).normalized), distance, out intersection);
        intersection += origin;
        Quaternion aimRotation = Quaternion.LookRotation(intersection - origin, up);
        Quaternion correction = Quaternion.Inverse(aimRotation) * m_Weapons[weaponIndex].m_Origin.rotation;
        m_Weapons[weaponIndex].m_Origin.rotation *= correction;
    }

    /// <summary>
    /// Runs only while the vehicle weapon is selected. It consumes a pending normal or special
    /// attack request and queues projectiles at the current target's world position.
    /// </summary>
    private void HandleVehicleWeaponAiming() {
        if(m_CurrentWeaponIndex != WEAPONINDEX_VEHICLEWEAPON) {
            return;
        }
        // The target is pushed to the vehicle and to the network every call, even when no attack
        // is requested, so both follow target changes.
        m_GroundVehicleInterface.SetWeaponTarget(m_PlayerTargeting.m_CurrentTarget.Object());
        UpdateNetworkTarget(m_PlayerTargeting.m_CurrentTarget.Object());
        // PROJECTILE_TARGETPOS_VALID is set only when a target object exists. With no target, the
        // queued position carries no valid flag.
        int flags = 0; 
        if((bool)m_PlayerTargeting.m_CurrentTarget.Object()) {
            flags = PROJECTILE_TARGETPOS_VALID;
        }
        // A normal attack is consumed only when attacking is allowed, no weapon-state restore is
        // pending, and HandleInput has left the stage at Attack_Requested.
        if(CanAttack && !m_WaitingForRestoreWeaponState && m_AttackActioned == WeaponControlClient.AttackStage.Attack_Requested) {
            if(m_DualWeapons && m_CurrentWeaponData.m_PrimaryModuleData[m_CurrentModuleIndex].m_DualWeaponFireMode == ModuleData.DualWeaponFireMode.Alternating) {
                // (x + 1) & 1 toggles between 0 and 1, so alternating dual weapons fire 0, 1, 0, 1
                // on successive requests. Only that one weapon gets a projectile and the attack
                // RPC.
                m_LastDualWeaponFired = (m_LastDualWeaponFired + 1) & 1;
                AddPendingProjectile(m_LastDualWeaponFired, m_PlayerTargeting.m_CurrentTarget.WorldPosition, flags | PROJECTILE_MUZZLE_FLASH | PROJECTILE_SEND_ATTACK_RPC, m_CurrentWeaponData.m_ProjectilesToFire, m_CurrentWeaponData.m_DelayBetweenShots);
            } else {
                for(int weaponIndex = 0; weaponIndex < m_GroundVehicleInterface.WeaponCount(); weaponIndex++) {
                    // Every vehicle weapon gets a projectile, but only weapon 0 carries
                    // PROJECTILE_SEND_ATTACK_RPC, so a volley from several weapons sends one
                    // attack message.
                    AddPendingProjectile(weaponIndex, m_PlayerTargeting.m_CurrentTarget.WorldPosition, flags | PROJECTILE_MUZZLE_FLASH | ((weaponIndex == 0) ? PROJECTILE_SEND_ATTACK_RPC : 0), m_CurrentWeaponData.m_ProjectilesToFire, m_CurrentWeaponData.m_DelayBetweenShots);
                }
            }
            // Attack_PendingFire stops this branch from queuing the same request again on the next
            // call.
            m_AttackActioned = WeaponControlClient.AttackStage.Attack_PendingFire;
            m_GroundVehicleInterface.PlayVehicleWeaponFireAnim();
        }
        // Special attacks need only the request stage, not CanAttack or the restore check. They
        // queue the same way with PROJECTILE_SPECIAL_ATTACK added.
        if(m_AttackSpecial == WeaponControlClient.AttackStage.Attack_Requested) {
            if(m_DualWeapons && m_CurrentWeaponData.m_PrimaryModuleData[m_CurrentModuleIndex].m_DualWeaponFireMode == ModuleData.DualWeaponFireMode.Alternating) {
                m_LastDualWeaponFired = (m_LastDualWeaponFired + 1) & 1;
                AddPendingProjectile(m_LastDualWeaponFired, m_PlayerTargeting.m_CurrentTarget.WorldPosition, flags | PROJECTILE_SPECIAL_ATTACK | PROJECTILE_MUZZLE_FLASH | PROJECTILE_SEND_ATTACK_RPC, m_CurrentWeaponData.m_ProjectilesToFire, m_CurrentWeaponData.m_DelayBetweenShots);
            } else {
                for(int weaponIndex = 0; weaponIndex < m_GroundVehicleInterface.WeaponCount(); weaponIndex++) {
                    AddPendingProjectile(weaponIndex, m_PlayerTargeting.m_CurrentTarget.WorldPosition, flags | PROJECTILE_SPECIAL_ATTACK | PROJECTILE_MUZZLE_FLASH | ((weaponIndex == 0) ? PROJECTILE_SEND_ATTACK_RPC : 0), m_CurrentWeaponData.m_ProjectilesToFire, m_CurrentWeaponData.m_DelayBetweenShots);
                }
            }
            // Attack_Fired marks the special request as consumed.
            m_AttackSpecial = WeaponControlClient.AttackStage.Attack_Fired;
        }
    }

    private void CheckMeleeAim() {
        if(m_CurrentWeaponData == null) {
            return;
        }
        if(!IsMeleeWeapon()) {
            return;
        }
    }

    /// <summary>
    /// Decides whether a ranged weapon should be held in its aim pose and, if so, optionally starts
    /// the aim clip and extends the ready timer. It returns false for no weapon data, for melee
    /// weapons, or when weapon slot 1 lacks either muzzle reference point.
    /// </summary>
    private bool CheckRangedAim(bool playAimAnim = true) {
        if(m_CurrentWeaponData == null) {
            return false;
        }
        if(IsMeleeWeapon()) {
            return false;
        }
        if(m_Weapons[1].m_TargetA != null && m_Weapons[1].m_TargetB != null) {
            bool pressedAim = m_PlayerControl.HasPressedAim();
            // An attack counts as in progress while a request is waiting or any projectile is
            // still queued in m_PendingProjectileList.
            bool attacking = m_AttackActioned == WeaponControlClient.AttackStage.Attack_Requested || (m_PendingProjectileList.Count > 0);
            if(pressedAim || attacking) {
                // HandleAim passes false because its aim clip is already playing. Idle, spawn and
                // equipment handlers pass true to start it.
                if(playAimAnim) {
                    // Attacking, or a true result from ReinstatePreEnergonShieldTarget, plays the
                    // aim clip directly. Otherwise the current upper-body pose is snapshotted
                    // first, then the clip plays. Both set the aim blend to full.
                    if(attacking || m_PlayerTargeting.ReinstatePreEnergonShieldTarget()) {
                        if(m_CurrentWeaponData.m_RobotAimAnim) {
                            PlayAnim(m_CurrentWeaponData.m_RobotAimAnim.m_AnimName, 0.0f);
                        }
                        m_AimBlendMultiplier = 1.0f;
                    } else {
                        if(m_CurrentWeaponData.m_RobotAimAnim) {
                            PlayAnim(m_CurrentWeaponData.m_RobotAimAnim.m_AnimName, 0.0f);
                        }
                        SnapshotUpperBody();
                        m_AimBlendMultiplier = 1.0f;
                    }
                }
                if(attacking) {
                    // An attack resets the timer to the weapon's hold time. Aim alone only raises
                    // it to DEFAULT_AIM_TIME and never shortens a longer remaining time.
                    m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
                } else {
                    if(m_WeaponReadyTimer < DEFAULT_AIM_TIME) {
                        m_WeaponReadyTimer = DEFAULT_AIM_TIME;
                    }
                }
                m_IsWeaponReady = true;
                return true;
            } else {
                // With neither aim nor attack this frame, the result is whatever m_IsWeaponReady
                // already holds. This method sets that field but never clears it.
                return m_IsWeaponReady;
            }
        } else {
            return false;
        }
    }

    /// <summary>
    /// Reads fire and aim input each frame. A fire press becomes an attack request only when
    /// attacking is allowed, the weapon is not spawning or restoring, and no earlier attack is
    /// still in progress (stage Attack_None).
    /// </summary>
    private void HandleInput() {
        // Hard-lock follows the aim button every call, whether or not fire is pressed.
        m_IsHardLocking = m_PlayerControl.HasPressedAim();
        if((m_PlayerControl.HasPressedFire() || m_PlayerControl.IsHoldingFire()) && (CanAttack && !m_IsSpawning && !m_WaitingForRestoreWeaponState && (m_AttackActioned == WeaponControlClient.AttackStage.Attack_None))) {
            // A sniper rifle whose scope is not ready, or a disabled weapon, is blocked from
            // firing.
            bool blocked = IsSniperRifle() && !m_SniperScopeReady;
            if(IsWeaponDisabled(CurrentWeaponType, CurrentWeaponTag)) {
                blocked = true;
            }
            // Charge weapons are excluded here, and m_CombatEffect must be present.
            if(m_CurrentWeaponData && (m_CurrentWeaponData.m_FireType != WeaponData.FireType.Charge) && (!blocked && m_CombatEffect)) {
                bool canFire = true;
                // Ammo weapons cannot fire on an empty clip. While reloading, they also wait until
                // a full fire-rate interval has passed since the last attack. With a fire rate of
                // 0.5, a last attack at 10.0 and Time.time 10.3, 10.5 > 10.3 blocks the shot.
                if(m_CurrentWeaponData.m_FireType == WeaponData.FireType.Ammo) {
                    if(AmmoInClip == 0) {
                        canFire = false;
                    } else if((CurrentAmmoState == WeaponControlClient.AmmoState.Reloading) && ((m_LastAttackTime + m_CurrentWeaponData.m_FireRate) > Time.time)) {
                        canFire = false;
                    }
                }
                if(!IsWeaponDisabled(CurrentWeaponType, CurrentWeaponTag) && canFire) {
                    m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
                    if(m_CurrentWeaponData.m_FireType == WeaponData.FireType.Ammo) {
                        CurrentAmmoState = WeaponControlClient.AmmoState.Firing;
                    }
                    // The request is picked up later by the vehicle handler or by other fire code.
                    // The melee branches below may act on it immediately.
                    m_AttackActioned = WeaponControlClient.AttackStage.Attack_Requested;
                    if(IsMeleeWeapon()) {
                        // Dual-wield melee resolves the whole light attack on the client in one
                        // step: animations, network attack, swing VFX, impact VFX, and then
                        // Attack_Fired with CanAttack cleared.
                        if(IsDualWieldMeleeWeapon() && CanAttack) {
                            PlayDualWieldMeleeAttackAnim();
                            PlayWeaponFireAnims();
                            if(m_NetClient) {
                                // Melee attacks send zero vectors for position and direction. The
                                // critical chance comes from the targeting component.
                                m_NetClient.Attack(Vector3.zero, Vector3.zero, m_PlayerTargeting.CriticalChance(), false);
                            }
                            // Existing melee effects are stopped first so a new swing does not
                            // stack on the previous one's VFX.
                            StopVFX(ref m_VfxMelee, true);
                            StopVFXList(ref m_VfxMeleeAdditional, true);
                            GameObject meleeVfx = MeleeAttackVFXPrefab(WeaponControl.MeleeAttackType.Light, false);
                            if(meleeVfx != null) {
                                // The swing effect attaches to weapon slot 1. Slot 0 gets one only
                                // when dual weapons are active.
                                m_VfxMelee[1] = VisualEffect.Play(meleeVfx, m_Weapons[1].m_GameObject, null, 0, 1f, null);
                                AddAdditionalMeleeVFX(WeaponControl.MeleeAttackType.Light, 1, false);
                                BodyVFX(1, false);
                                if(m_DualWeapons) {
                                    m_VfxMelee[0] = VisualEffect.Play(meleeVfx, m_Weapons[0].m_GameObject, null, 0, 1f, null);
                                    AddAdditionalMeleeVFX(WeaponControl.MeleeAttackType.Light, 0, false);
                                    BodyVFX(0, false);
                                }
                            }
                            GameObject decalPrefab;
                            GameObject impactPrefab = ImpactVFXPrefab(out decalPrefab, false);
                            GameObject[] impactAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, false);
                            GameObject[] decalAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, false);
                            // Impact effects are played only when there is a base or module-added
                            // impact prefab and the current target has a target handler to supply
                            // the hit point.
                            if((impactPrefab != null) || (impactAdditions != null)) {
                                if(m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null) {
                                    DoImpactVFX(impactPrefab, impactAdditions, decalPrefab, decalAdditions, m_PlayerTargeting.m_CurrentTarget.Object(), m_PlayerTargeting.m_CurrentTarget.TargetHandler().TargetPoint(), true);
                                }
                            }
                            m_AttackActioned = WeaponControlClient.AttackStage.Attack_Fired;
                            CanAttack = false;
                        } else if(m_CurrentWeaponData.m_MeleeAnims != null) {
                            ForcePlayAnim(m_CurrentWeaponData.m_MeleeAnims.m_Charge.m_AnimName, -1f);
                            PlayWeaponAnims("Charge", -1f);
                        } else if(m_CurrentWeaponData.m_WeaponType == WeaponType.Saw) {
                            // For saws, the current attack index is stored in
                            // m_LastDualWeaponFired and also selects which start clip plays.
                            m_LastDualWeaponFired = m_CurrentAttackIndex;
                            ForcePlayAnim(m_CurrentWeaponData.m_SawAnims[m_CurrentAttackIndex].m_Start.m_AnimName, -1f);
                        }
                    }
                }
            }
        }
        // Holding aim on the vehicle weapon keeps the ready timer topped up.
        if(m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON && m_PlayerControl.HasPressedAim()) {
            m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
        }
    }

    /// <summary>
    /// Per-frame dispatch on the upper-body layer. The playing clip's name selects its registered
    /// handler, and clips with no handler are ignored.
    /// </summary>
    private void HandleAnimation() {
        string animName;
        if(m_PlayerControl.GetAnimationController().GetAnimPlayingOnLayer(UPPER_BODY_LAYER, out animName)) {
            if(m_AnimationHandlers.ContainsKey(animName) && (m_AnimationHandlers[animName] != null)) {
                m_AnimationHandlers[animName].Invoke();
            }
        } else {
            // With nothing playing on that layer, idle handling runs only for a real on-foot
            // weapon, not for no weapon or the vehicle weapon.
            if(m_CurrentWeaponIndex != WEAPONINDEX_NONE && m_CurrentWeaponIndex != WEAPONINDEX_VEHICLEWEAPON) {
                HandleIdle();
            }
        }
        CheckMeleeAim();
    }

    /// <summary>
    /// True when the upper-body clip is registered to HandleSpecialAttack. Delegate equality
    /// compares target and method, so a freshly built delegate matches the registered one.
    /// </summary>
    public bool PlayingSpecialAttack() {
        string animName;
        return m_PlayerControl.GetAnimationController().GetAnimPlayingOnLayer(UPPER_BODY_LAYER, out animName) && (m_AnimationHandlers.ContainsKey(animName) && (m_AnimationHandlers[animName] == new WeaponControlClient.HandleAnim(HandleSpecialAttack)));
    }

    /// <summary>
    /// True only for a self-applied special whose current module data exists and reports that it
    /// blocks transformation. The checks use Unity's object-to-bool conversion.
    /// </summary>
    public bool DoesSpecialAttackModuleBlockTransformation() {
        return m_CurrentWeaponData && (m_CurrentWeaponData.m_SpecialAppliesToSelf && (m_CurrentWeaponData.m_SpecialModuleData[m_CurrentModuleIndex] && m_CurrentWeaponData.m_SpecialModuleData[m_CurrentModuleIndex].BlocksTransformation()));
    }

    /// <summary>
    /// Starts a special attack when the special button is pressed with ICR at least 100. Returns
    /// true if it started, which the animation handlers take as a signal to stop their own logic
    /// that frame.
    /// </summary>
    private bool CheckSpecialAttack() {
        if(m_CurrentWeaponData != null && m_PlayerControl.HasPressedFireSpecial() && ICR >= 100f) {
            if(IsSniperRifle()) {
                if(!m_SniperScopeReady) {
                    return false;
                }
            }
            if(IsWeaponDisabled(CurrentWeaponType, CurrentWeaponTag)) {
                return false;
            }
            // Specials flagged as target-only show a low-priority notice and abort with no target.
            if(m_CurrentWeaponData.m_SpecialCanOnlyBeFiredWithATarget && (m_PlayerTargeting.m_CurrentTarget.Object() == null)) {
                IGameUI.SecondaryNotification(TextID.UIGameCannotUseSpecialNoTarget, true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
                return false;
            }
            // An m_SpecialRange of -1 means no range limit. Any other value rejects targets
            // farther away with the same notice.
            if(m_CurrentWeaponData.m_SpecialRange != -1f) {
                float distance = m_PlayerTargeting.m_CurrentTarget.DistanceToTarget;
                if(distance > m_CurrentWeaponData.m_SpecialRange) {
                    IGameUI.SecondaryNotification(TextID.UIGameCannotUseSpecialNoTarget, true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
                    return false;
                }
            }
            // All checks have passed. The special is requested and its timers and animation index
            // are reset to the start of the sequence.
            m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
            m_AttackSpecial = WeaponControlClient.AttackStage.Attack_Requested;
            m_SpecialAttackTimer = m_CurrentWeaponData.m_SpecialAttackTime;
            m_SpecialAttackLoopTimer = CalculateSpecialAttackLoopTime();
            m_CurrentSpecialAttackAnim = 0;
            // A beam special with a target plays its impact effect at the target immediately.
            if((m_PlayerTargeting.m_CurrentTarget.Object() != null) && (m_CurrentWeaponData.m_WeaponType == WeaponType.Beam)) {
                GameObject decalPrefab;
                GameObject impactPrefab = ImpactVFXPrefab(out decalPrefab, true);
                GameObject[] impactAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, true);
                GameObject[] decalAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, true);
                if((impactPrefab != null) || (impactAdditions != null)) {
                    if(m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null) {
                        DoImpactVFX(impactPrefab, impactAdditions, decalPrefab, decalAdditions, m_PlayerTargeting.m_CurrentTarget.Object(), m_PlayerTargeting.m_CurrentTarget.TargetHandler().TargetPoint(), false);
                    }
                }
            } else {
                // Melee specials are resolved on the client. With a network client, the special is
                // sent and marked fired and the weapons are disabled for its duration. Without
                // one, the stage stays at Attack_Requested.
                if(IsMeleeWeapon()) {
                    if(m_NetClient) {
                        m_NetClient.AttackSpecial(Vector3.zero, Vector3.zero);
                        m_AttackSpecial = WeaponControlClient.AttackStage.Attack_Fired;
                        DisableWeaponsForSpecialAttackDuration();
                    }
                    GameObject decalPrefab;
                    GameObject impactPrefab = ImpactVFXPrefab(out decalPrefab, true);
                    GameObject[] impactAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, true);
                    GameObject[] decalAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, true);
                    if((impactPrefab != null) || (impactAdditions != null)) {
                        if(m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null) {
                            DoImpactVFX(impactPrefab, impactAdditions, decalPrefab, decalAdditions, m_PlayerTargeting.m_CurrentTarget.Object(), m_PlayerTargeting.m_CurrentTarget.TargetHandler().TargetPoint(), true);
                        }
                    }
                    StopVFX(ref m_VfxMelee, true);
                    StopVFXList(ref m_VfxMeleeAdditional, true);
                    GameObject meleeVfx = MeleeAttackVFXPrefab(WeaponControl.MeleeAttackType.Special, true);
                    if(meleeVfx != null) {
                        // Dual weapons get the special swing effect and body VFX on both slots.
                        // Otherwise only slot 1 gets them.
                        if(m_DualWeapons) {
                            m_VfxMelee[0] = VisualEffect.Play(meleeVfx, m_Weapons[0].m_GameObject, null, 0, 1f, null);
                            m_VfxMelee[1] = VisualEffect.Play(meleeVfx, m_Weapons[1].m_GameObject, null, 0, 1f, null);
                            BodyVFX(0, true);
                            BodyVFX(1, true);
                            AddAdditionalMeleeVFX(WeaponControl.MeleeAttackType.Special, 0, true);
                            AddAdditionalMeleeVFX(WeaponControl.MeleeAttackType.Special, 1, true);
                        } else {
                            m_VfxMelee[1] = VisualEffect.Play(meleeVfx, m_Weapons[1].m_GameObject, null, 0, 1f, null);
                            BodyVFX(1, true);
                            AddAdditionalMeleeVFX(WeaponControl.MeleeAttackType.Special, 1, true);
                        }
                    }
                }
            }
            m_AimBlendMultiplier = 1f;
            // The first special clip is forced. From then on, HandleSpecialAttack advances through
            // the rest by m_CurrentSpecialAttackAnim.
            if(m_CurrentWeaponData.m_RobotSpecialAttackAnims.Length > 0) {
                ForcePlayAnim(m_CurrentWeaponData.m_RobotSpecialAttackAnims[0].m_AnimName, -1f);
                // Whether the special clip is held for its duration comes from the current
                // module's data. HandleFireLoop reads it together with m_SpecialAttackTimer.
                m_HoldSpecialAnimation = m_CurrentWeaponData.m_SpecialModuleData[m_CurrentModuleIndex].m_HoldAnimationForDuration;
            }
            PlayWeaponAnims("Special", -1f);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A special attack takes priority over idle aiming.
    /// </summary>
    private void HandleIdle() {
        if(!CheckSpecialAttack()) {
            CheckRangedAim(true);
        }
    }

    /// <summary>
    /// Keeps the aim clip while aim or attack continues. Otherwise it snapshots the pose, drops the
    /// aim blend to 0 and blends the upper body out.
    /// </summary>
    private void HandleAim() {
        if(CheckSpecialAttack()) {
            return;
        }
        if(!CheckRangedAim(false)) {
            SnapshotUpperBody();
            m_AimBlendMultiplier = 0f;
            BlendOutUpperBodyAnim();
        }
    }

    /// <summary>
    /// Returns from a finished fire clip to the aim clip, or blends out when the weapon has none.
    /// Each call keeps the ready timer at the hold time.
    /// </summary>
    private void HandleFire() {
        if(CheckSpecialAttack()) {
            return;
        }
        if(m_CurrentWeaponData != null) {
            m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
            if(m_PlayerControl.GetAnimationController() && m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER)) {
                if(m_CurrentWeaponData.m_RobotAimAnim != null) {
                    PlayAnim(m_CurrentWeaponData.m_RobotAimAnim.m_AnimName, 0f);
                } else {
                    BlendOutUpperBodyAnim();
                }
            }
        }
    }

    /// <summary>
    /// A looping fire clip ends when the overheat/charge factor is effectively full (above 0.999)
    /// or fire is released. The exception is a special still running with its animation held.
    /// </summary>
    private void HandleFireLoop() {
        if(CheckSpecialAttack()) {
            return;
        }
        m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
        if(!((m_SpecialAttackTimer > 0f) && m_HoldSpecialAnimation) && (m_CurrentOverheatChargeFactor > 0.999f || !m_PlayerControl.IsHoldingFire())) {
            if(m_CurrentWeaponData.m_RobotAimAnim != null) {
                PlayAnim(m_CurrentWeaponData.m_RobotAimAnim.m_AnimName, 0f);
            } else {
                BlendOutUpperBodyAnim();
            }
            PlayWeaponAnims("Idle", 1f);
        }
    }

    /// <summary>
    /// While reloading, the ready timer is pinned to DEFAULT_AIM_TIME. Once the reload clip
    /// finishes, the aim clip plays with blend argument -1 or the upper body blends out.
    /// </summary>
    private void HandleReload() {
        if(CheckSpecialAttack()) {
            return;
        }
        m_WeaponReadyTimer = DEFAULT_AIM_TIME;
        if(m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER)) {
            if(m_CurrentWeaponData.m_RobotAimAnim != null) {
                PlayAnim(m_CurrentWeaponData.m_RobotAimAnim.m_AnimName, -1f);
            } else {
                BlendOutUpperBodyAnim();
            }
        }
    }

    /// <summary>
    /// The spawn clip can be interrupted by a special or ranged aim once
    /// ReinstatePreEnergonShieldTarget returns true or the layer time passes 0.4. Either way,
    /// spawning ends.
    /// </summary>
    private void HandleSpawn() {
        if(m_PlayerTargeting.ReinstatePreEnergonShieldTarget() || m_PlayerControl.GetAnimationController().GetAnimTimeOnLayer(UPPER_BODY_LAYER, false) > 0.4f) {
            m_IsSpawning = false;
            if(CheckSpecialAttack()) {
                return;
            }
            if(CheckRangedAim(true)) {
                return;
            }
        }
        // If nothing took over, spawning ends when the clip finishes and the upper body blends
        // out.
        if(m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER)) {
            m_IsSpawning = false;
            BlendOutUpperBodyAnim();
        }
    }

    private void HandleDespawn() {
        // Near the end of the despawn clip (time above 0.9), the layer weight blends to 0 over
        // 0.4.
        if(m_PlayerControl.GetAnimationController().GetAnimTimeOnLayer(UPPER_BODY_LAYER, true) > 0.9f) {
            m_PlayerControl.GetAnimationController().BlendAnimOnLayer(UPPER_BODY_LAYER, 0f, 0.4f, true);
        }
    }

    /// <summary>
    /// During an equipment clip, a special or ranged aim may take over. Otherwise the clip runs to
    /// its end and then the layer fades.
    /// </summary>
    private void HandleEquipment() {
        if(CheckSpecialAttack()) {
            return;
        }
        if(!CheckRangedAim(true)) {
            if(m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER)) {
                // With no weapon equipped, the layer weight is faded to 0 over 0.3. With a weapon,
                // the standard upper-body blend-out is used.
                if(m_CurrentWeaponIndex == WEAPONINDEX_NONE) {
                    m_PlayerControl.GetAnimationController().BlendAnimOnLayer(UPPER_BODY_LAYER, 0f, 0.3f, true);
                } else {
                    BlendOutUpperBodyAnim();
                }
            } else {
                m_PlayingEquipmentAnim = true;
            }
        }
    }

    /// <summary>
    /// Makes the weapons visible again if either one is hidden. The spawn clips are skipped for a
    /// charge weapon that is mid-charge, so its charge state is not interrupted.
    /// </summary>
    private void HandleEquipmentEnd() {
        if(!m_Weapons[0].m_Visible || !m_Weapons[1].m_Visible) {
            bool playSpawnAnim = true;
            if(m_CurrentWeaponData != null) {
                if((m_CurrentWeaponData.m_FireType == WeaponData.FireType.Charge) && (CurrentChargeState != WeaponControlClient.ChargeState.Idle)) {
                    playSpawnAnim = false;
                }
                if(playSpawnAnim) {
                    ForcePlayAnim(m_CurrentWeaponData.m_RobotSpawnAnim.m_AnimName, -1f);
                }
            }
            if(playSpawnAnim) {
                PlayWeaponAnims("Spawn", -1f);
            }
            SetWeaponRenderState(true);
        }
    }

    /// <summary>
    /// Steps through the special-attack clip sequence. Normally it advances when the current clip
    /// finishes.
    /// </summary>
    private void HandleSpecialAttack() {
        m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
        bool advance = m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER);
        // In Start_LoopAndHold_End, clip index 1 is the loop. It advances when
        // m_SpecialAttackLoopTimer runs out instead of when the clip ends.
        if(m_CurrentWeaponData.m_SpecialAnimStructure == WeaponData.SpecialAnimStructure.Start_LoopAndHold_End && (m_CurrentSpecialAttackAnim == 1)) {
            m_SpecialAttackLoopTimer -= Time.deltaTime;
            advance = m_SpecialAttackLoopTimer <= 0f;
        }
        if(advance) {
            // For clips [start, loop, end]: start finishes → index 1 loops until the timer reaches
            // 0 → index 2 plays → index 3 is past the end, so the attack ends in aim or idle.
            m_CurrentSpecialAttackAnim++;
            switch(m_CurrentWeaponData.m_SpecialAnimStructure) {
                // A single-clip special ends on its first completion. Melee special effects are
                // stopped when it does.
                case WeaponData.SpecialAnimStructure.SingleAnim: {
                    PlayAimOrIdle();
                    if(m_CurrentWeaponData.IsMeleeWeapon()) {
                        StopVFX(ref m_VfxMelee, true);
                        StopVFXList(ref m_VfxMeleeAdditional, true);
                    }
                    break;
                }
                case WeaponData.SpecialAnimStructure.MultipleAnimsNoLoop: 
                case WeaponData.SpecialAnimStructure.Start_LoopAndHold_End: {
                    // The sequence also ends early at a null entry in the clip array.
                    if(m_CurrentSpecialAttackAnim >= m_CurrentWeaponData.m_RobotSpecialAttackAnims.Length || (m_CurrentWeaponData.m_RobotSpecialAttackAnims[m_CurrentSpecialAttackAnim] == null)) {
                        PlayAimOrIdle();
                        if(m_CurrentWeaponData.IsMeleeWeapon()) {
                            StopVFX(ref m_VfxMelee, true);
                            StopVFXList(ref m_VfxMeleeAdditional, true);
                        }
                    } else {
                        PlayAnim(m_CurrentWeaponData.m_RobotSpecialAttackAnims[m_CurrentSpecialAttackAnim].m_AnimName, -1f);
                    }
                    break;
                }
                default: break;
            }
        }
    }

    /// <summary>
    /// Ends a special. Under hard-lock with an aim clip, it returns to aim with the default ready
    /// time. Otherwise it blends out and sets the timer to -1.
    /// </summary>
    private void PlayAimOrIdle() {
        if(IsHardLocking() && (m_CurrentWeaponData.m_RobotAimAnim != null)) {
            PlayAnim(m_CurrentWeaponData.m_RobotAimAnim.m_AnimName, 0f);
            m_WeaponReadyTimer = DEFAULT_AIM_TIME;
        } else {
            BlendOutUpperBodyAnim();
            m_WeaponReadyTimer = -1f;
        }
    }

    /// <summary>
    /// A self-targeted special hands back to the aim clip once the layer time passes 0.75. The
    /// blend lasts a quarter of the clip, so a 2 s clip blends over 0.5 s.
    /// </summary>
    private void HandleSpecialAttackSelf() {
        m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
        if(m_PlayerControl.GetAnimationController().GetAnimTimeOnLayer(UPPER_BODY_LAYER, true) > 0.75f) {
            AnimationData animData = m_PlayerControl.GetAnimationController().GetAnimationDataOnLayer(UPPER_BODY_LAYER);
            float blendTime = animData.m_AnimClip.length * 0.25f;
            if(m_CurrentWeaponData.m_RobotAimAnim != null) {
                PlayAnim(m_CurrentWeaponData.m_RobotAimAnim.m_AnimName, blendTime);
            } else {
                BlendOutUpperBodyAnim();
            }
        }
    }

    /// <summary>
    /// Once the charge-start clip finishes, the robot charge loop plays (if the weapon defines one)
    /// along with the weapon's ChargeLoop clips.
    /// </summary>
    private void HandleRangedCharge() {
        if(CheckSpecialAttack()) {
            return;
        }
        if(m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER)) {
            if((m_CurrentWeaponData.m_RangedWeaponAnims != null) && (m_CurrentWeaponData.m_RangedWeaponAnims.m_ChargeLoop != null)) {
                ForcePlayAnim(m_CurrentWeaponData.m_RangedWeaponAnims.m_ChargeLoop.m_AnimName, -1f);
            }
            PlayWeaponAnims("ChargeLoop", -1f);
        }
    }

    /// <summary>
    /// While fully charged, only a special attack can interrupt. The return value is not used.
    /// </summary>
    private void HandleRangedFullyCharged() {
        CheckSpecialAttack();
    }
}
