/*
 * Drives the client-side weapon aim pose each frame. LateUpdate picks a default aim point at
 * screen centre and syncs the target and robot-aim flags to the network. HandleAiming then
 * resolves the real aim point, queues primary and special shots, and hands the point to an IK
 * solver chosen by the weapon's IK type. Each solver splits the aim angle between spine and arm
 * and stores the result in m_IKFinalisationInfo. FinaliseTargeting reads that shared record later
 * to drive head look and place the limbs, so it relies on HandleAiming having run first. HandleFOV
 * separately switches camera offsets and the sniper HUD and visibility state.
 */
using UnityEngine;
using System;
using Logging;
using uLink;

public partial class WeaponControlClient : WeaponControl
{
    /// <summary>
    /// Runs after every Update in the frame, so the aim pose is built on top of the animated pose.
    /// </summary>
    protected void LateUpdate()
    {
        // Captures the previous spine X adjustment before the values are reset below and rebuilt
        // by the IK handlers later in this call.
        m_PlayerControl.SetLastAimSpineXAdjust();

        // Unless rotation is blocked, the spine adjustments start each frame at zero. Only a
        // Handle*IK call sets them again, so a frame with no aiming leaves the spine neutral.
        if (!((PlayerControlClient)m_PlayerControl).RotationBlocked())
        {
            m_PlayerControl.SetAimSpineAdjustValues(0.0f, 0.0f);
        }

        if (m_NetClient != null)
        {
            m_NetClient.SetSniperScopeActive(IsSniperHudActive());
        }
        
        // A dead player or no equipped weapon clears robot aiming and the network target and stops
        // every beam effect. Nothing after this point runs.
        if (m_PlayerInterface.GetPlayerControl().IsDead() || m_CurrentWeaponIndex == WEAPONINDEX_NONE)
        {
            if (m_NetClient != null)
            {
                m_NetClient.SetRobotControlAiming(false);
            }
            UpdateNetworkTarget(null);
            StopVFX(ref m_VfxBeam);
            StopVFXList(ref m_VfxBeamAdditional);
            return;
        }

        // The default aim point sits on the screen-centre ray, at the targeting range plus the
        // camera-to-player distance from the camera. For example, with a range of 100 and a camera
        // 8 units behind the player, the point is 108 units from the camera, about 100 units past
        // the player.
        float fDist = (transform.position - m_Camera.transform.position).magnitude;
        m_DefaultTargetPosition = m_Camera.camera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, m_CurrentWeaponData.m_TargetingData.m_TargetingRange + fDist));

        HandleVehicleWeaponAiming();

        HandleBeamWeapon();
        // UpdateNetworkTarget only does work when the target object changes, so the second call
        // inside HandleAiming costs little.
        UpdateNetworkTarget(m_PlayerTargeting.m_CurrentTarget.Object());

        // Aiming keeps running while m_AimBlendMultiplier is above zero, so the pose can blend out
        // after the weapon stops being ready.
        if (m_IsWeaponReady || m_AimBlendMultiplier > 0.0f)
        {
            HandleAiming();
            // Robot-control aiming is only switched on for weapon indices below WeaponType.Melee,
            // and only while hard locking. Otherwise it keeps its last value until the else branch
            // or the dead or no-weapon path clears it.
            if (m_NetClient != null && m_CurrentWeaponIndex < (int)WeaponType.Melee && IsHardLocking())
            {
                m_NetClient.SetRobotControlAiming(true);
            }
        }
        else
        {
            if (m_NetClient != null && m_CurrentWeaponIndex < (int)WeaponType.Melee)
            {
                m_NetClient.SetRobotControlAiming(false);
            }
        }
    }

    /// <summary>
    /// Tells the module controller which network view is targeted, and only when the target
    /// GameObject differs from last time.
    /// </summary>
    void UpdateNetworkTarget(GameObject newTarget)
    {
        if (m_LastTarget != newTarget)
        {
            // The ID is reset first, so a null target, or a target with no uLink.NetworkView in
            // its parents, is sent as unassigned.
            m_LastTargetViewID = uLink.NetworkViewID.unassigned;
            if (newTarget)
            {
                var a_view = newTarget.GetComponentInParents<uLink.NetworkView>(true);
                if (a_view != null)
                {
                    m_LastTargetViewID = a_view.viewID;
                }
            }
            
            if (m_ModuleController)
            {
                m_ModuleController.SetTarget(m_LastTargetViewID);
            }
            // The object is recorded even when it had no view, so the same viewless target is not
            // searched again each frame.
            m_LastTarget = newTarget;
        }
    }

    /// <summary>
    /// Picks aim or base camera offsets and, for weapons that remove the player once aimed, manages
    /// sniper HUD state and player rendering.
    /// </summary>
    void HandleFOV()
    {
        if (m_PlayerInterface.GetPlayerControl().IsDead() || m_CurrentWeaponIndex == WEAPONINDEX_NONE)
        {
            SetDefaultCameraOffsets();
            return;
        }

        bool weaponReady = false;
        if (!m_IsSpawning)
        {
            // Sniper rifles count as ready only while hard locking. Other weapons use
            // IsWeaponReady. While spawning, the weapon always counts as not ready.
            weaponReady = m_CurrentWeaponData.IsSniperRifle() ? IsHardLocking() : IsWeaponReady();
        }
        if (weaponReady)
        {
            SetAimCameraOffsets();
        }
        else
        {
            SetBaseCameraOffsets();
        }

        if (m_CurrentWeaponData.m_CameraModifierInfo.m_RemovePlayerOnceAimed)
        {
            // The HUD and scope flags are cleared on every call and rebuilt below, so they only
            // stay true while the conditions still hold.
            bool oldSniperHudActive = m_SniperHudActive;
            m_SniperHudActive = false;
            m_SniperScopeReady = false;
            bool newPlayerVisible = m_SniperPlayerVisible;
            if (weaponReady)
            {
                // While aimed, the player stays visible until the third-person camera stops
                // blending its FOV in. The scope is only marked ready once the player is hidden.
                newPlayerVisible = m_PlayerInterface.GetThirdPersonCamera().IsFOVBlendingIn();
                if (m_CurrentWeaponData.IsSniperRifle())
                {
                    m_SniperHudActive = true;
                    m_SniperScopeReady = !newPlayerVisible;
                }
            }
            else
            {
                newPlayerVisible = true;
            }
            // CloakStatusChange is only sent when the HUD flag actually flips, not every frame.
            if (oldSniperHudActive != m_SniperHudActive)
            {
                SendMessage("CloakStatusChange", SendMessageOptions.DontRequireReceiver);
            }

            // The render state is only changed on a visibility transition, which avoids calling
            // SetRenderState every frame.
            if (m_SniperPlayerVisible != newPlayerVisible)
            {
                m_SniperPlayerVisible = newPlayerVisible;
                gameObject.SetRenderState(m_SniperPlayerVisible);
            }
        }
    }
    
    /// <summary>
    /// Dual weapon 0 maps to the left fire animation, and any other number maps to the right.
    /// </summary>
    private AnimationData GetAlternatingFireAnim(int _DualWeaponNumber)
    {
        return _DualWeaponNumber == 0 ? m_CurrentWeaponData.m_RangedWeaponAnims.m_FireLeft : m_CurrentWeaponData.m_RangedWeaponAnims.m_FireRight;
        
    }

    /// <summary>
    /// Resolves the world-space aim point, queues any requested primary or special shots toward it,
    /// updates the network target, and runs the IK for ranged weapons.
    /// </summary>
    void HandleAiming()
    {
        // Melee weapons skip all of this, so they never queue projectiles here or touch
        // m_IKFinalisationInfo.
        if (IsMeleeWeapon())
        {
            return;
        }

        Vector3 endPos = Vector3.zero;
        // With an acquired, lockable target, the aim point is the target's world position. It can
        // be refined by a multi-point raycast hit.
        if (m_PlayerTargeting.HasAcquiredTarget() && CanLockOn())
        {
            endPos = m_PlayerTargeting.m_CurrentTarget.WorldPosition;
            if (m_MultiPointRaycast)
            {
                // The hit point is requested for the target's parent object when it has one,
                // otherwise for the target itself.
                GameObject targetObject = m_PlayerTargeting.m_CurrentTarget.Object().transform.parent != null ? 
                    m_PlayerTargeting.m_CurrentTarget.Object().transform.parent.gameObject : m_PlayerTargeting.m_CurrentTarget.Object();
                    
                Vector3 offsetTargetPos = m_MultiPointRaycast.GetHitPoint(targetObject, MultiPointRaycast.TargetInfo.RaycastSource.Targeting);
                // A zero vector from GetHitPoint is treated as no hit, so the target's world
                // position is kept.
                if (offsetTargetPos != Vector3.zero)
                {
                    endPos = offsetTargetPos;
                }
            }
        }
        else
        {
            // Without a lock, the aim point falls back to the screen-centre default from
            // LateUpdate. Where AllowAnyLock holds, it is replaced by whatever the centre ray
            // hits.
            endPos = m_DefaultTargetPosition;
            
            if (AllowAnyLock())
            {
                Ray ray = m_Camera.camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
				// The final raycast argument is the camera-to-player distance plus 3 units. For
				// example, a camera 8 units from the player gives 11.
				float fDistCameraToPlayer = (ray.origin - transform.position).magnitude + 3.0f;
                
                RaycastHit hit;
                // The ray is limited to the weapon's targeting range, and the player's own faction
                // and collider are passed in.
                bool bHit = PhysicsExtension.RaycastAllIgnoreFaction(ray, m_CurrentWeaponData.m_TargetingData.m_TargetingRange, FactionProvider.GetFaction(gameObject, true), out hit, collider, fDistCameraToPlayer);
                if (bHit)
                {
                    endPos = hit.point;
                }
            }
        }


        // A primary shot is only queued once per request. Moving m_AttackActioned to
        // Attack_PendingFire below stops the next frame from queuing it again.
        if (CanAttack && !m_WaitingForRestoreWeaponState && m_AttackActioned == AttackStage.Attack_Requested && !m_IsSpawning)
        {
            AnimationData fireAnimData = m_CurrentWeaponData.m_RangedWeaponAnims.m_Fire;
            if (m_DualWeapons)
            {
                switch (m_CurrentWeaponData.m_PrimaryModuleData[m_CurrentModuleIndex].m_DualWeaponFireMode)
                {
                    case ModuleData.DualWeaponFireMode.Alternating:
                        // Alternating fire toggles the weapon number between 0 and 1 on each shot
                        // (0, 1, 0, ...), then plays the matching left or right fire animation.
                        m_LastDualWeaponFired = (m_LastDualWeaponFired + 1) % 2;
                        AddPendingProjectile(m_LastDualWeaponFired, endPos, 0x1C, m_CurrentWeaponData.m_ProjectilesToFire);
                        fireAnimData = this.GetAlternatingFireAnim(m_LastDualWeaponFired);
                        break;

                    case ModuleData.DualWeaponFireMode.Simultaneous:
                        // Simultaneous fire queues one projectile from each weapon, 0 and 1, with
                        // different flag values. The single-weapon path below uses weapon number
                        // 1.
                        AddPendingProjectile(0, endPos, 0x14, m_CurrentWeaponData.m_ProjectilesToFire);
                        AddPendingProjectile(1, endPos, 0x1C, m_CurrentWeaponData.m_ProjectilesToFire);
                        break;
                    
                    default:
                        Logger.Error(GameLog.PLAYER, "WeaponControl HandleAiming m_DualWeaponFireMode is unknown type.");
                        break;

                };
            }
            else
            {
                AddPendingProjectile(1, endPos, 0x1C, m_CurrentWeaponData.m_ProjectilesToFire);
            }
            m_AttackActioned = AttackStage.Attack_PendingFire;

            // A looping overheat weapon uses the fire-loop animation. This replaces any left or
            // right choice made for dual weapons above.
            if (m_CurrentWeaponData.m_FireType == WeaponData.FireType.Overheat && !m_CurrentWeaponData.m_NonLoopingOverheat)
            {
                fireAnimData = m_CurrentWeaponData.m_RangedWeaponAnims.m_FireLoop;
            }
            else if (m_CurrentWeaponData.m_FireType == WeaponData.FireType.Charge)
            {
                // A charge weapon plays the charge-fire animation only above a 0.3 charge factor.
                // At or below it, the plain fire animation is used.
                if (m_CurrentOverheatChargeFactor > 0.3f)
                {
                    fireAnimData = m_CurrentWeaponData.m_RangedWeaponAnims.m_ChargeFire;
                }
                else
                {
                    fireAnimData = m_CurrentWeaponData.m_RangedWeaponAnims.m_Fire;
                }
            }
            
            // With no fire animation, the shot is still queued, but the aim blend and weapon-ready
            // timer are not refreshed here.
            if (fireAnimData != null)
            {
                float fStartNormal = -1.0f; // keep the same playing anim time
                if (fireAnimData.m_AnimClip.wrapMode == WrapMode.Loop)
                {
                    // anim is looped - dont affect
                    PlayAnim(fireAnimData.m_AnimName, fStartNormal);
                }
                else
                {
                    // force the anim to restart
                    ForcePlayAnim(fireAnimData.m_AnimName, fStartNormal);
                }

                // A shot snaps the aim blend to full, and the ready timer below keeps the aim pose
                // held for m_AimHoldTime.
                m_AimBlendMultiplier = 1.0f;

                PlayWeaponFireAnims();

                m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
            }
        }

        // handling of the special attack
        if (m_AttackSpecial == AttackStage.Attack_Requested && !m_IsSpawning)
        {
            // A non-zero special projectile delay is used as the burst delay and stamps
            // m_LastAttackTime. A zero delay falls back to the normal delay between shots and
            // leaves m_LastAttackTime unchanged.
            float fBurstDelay = m_CurrentWeaponData.m_SpecialProjectileDelayTime;
            
            if (fBurstDelay != 0.0f)
            {
                m_LastAttackTime = Time.time;
            }
            else if(fBurstDelay == 0.0f)
            {
                fBurstDelay = m_CurrentWeaponData.m_DelayBetweenShots;
            }

            // The dual-weapon handling mirrors the primary attack but reads the special module
            // data and uses its own flag values. It passes the burst delay and plays no animation.
            if (m_DualWeapons)
            {
                switch (m_CurrentWeaponData.m_SpecialModuleData[m_CurrentModuleIndex].m_DualWeaponFireMode)
                {
                    case ModuleData.DualWeaponFireMode.Alternating:
                        m_LastDualWeaponFired = (m_LastDualWeaponFired + 1) % 2;
                        AddPendingProjectile(m_LastDualWeaponFired, endPos, 0x1E, m_CurrentWeaponData.m_ProjectilesToFire, fBurstDelay);
                        break;

                    case ModuleData.DualWeaponFireMode.Simultaneous:
                        AddPendingProjectile(0, endPos, 0x16, m_CurrentWeaponData.m_ProjectilesToFire, fBurstDelay);
                        AddPendingProjectile(1, endPos, 0x1E, m_CurrentWeaponData.m_ProjectilesToFire, fBurstDelay);
                        break;
                    
                    default:
                        Logger.Error(GameLog.PLAYER, "WeaponControl HandleAiming m_DualWeaponFireMode is unknown type.");
                        break;
                };
            }
            else
            {
                AddPendingProjectile(1, endPos, 0x1E, m_CurrentWeaponData.m_ProjectilesToFire, fBurstDelay);
            }
            // Marking the special attack as fired stops it being queued again on later frames.
            m_AttackSpecial = AttackStage.Attack_Fired;

            m_WeaponReadyTimer = m_CurrentWeaponData.m_AimHoldTime;
        }

        // update targeting
        UpdateNetworkTarget(m_PlayerTargeting.m_CurrentTarget.Object());

        // handling of aiming
        // update the projectile aim
        if (m_CurrentWeaponIndex < (int)WeaponType.Melee && m_CurrentWeaponIndex != WEAPONINDEX_NONE)
        {
            // The module aim yaw is taken from the unadjusted aim point, before the close-target
            // push below is applied.
            m_ModuleController.AimY = GetXYAngles(endPos - transform.position).y;

            if (AllowAnyLock())
            {
                // When any lock is allowed, targets very close to the player are pushed outward so
                // the arm IK does not have to aim at extreme angles.
                endPos = AdjustCloseTargetPosition(endPos);
            }

            // handling of IK
            m_IKFinalisationInfo.m_TargetPos = endPos;
            // The target position is stored before HandleIK, because the IK handlers read it back
            // and the free-aim path overwrites its Y.
            HandleIK(endPos);
        }
    }

    /// <summary>
    /// Returns the muzzle-side reference point for the current weapon. Dual and shoulder weapons
    /// use the midpoint of both arm targets, and the other listed IK types use the right arm
    /// target. Melee, no weapon, or any unlisted IK type returns the player position.
    /// </summary>
    public Vector3 GetWeaponEndPos()
    {
        if (m_CurrentWeaponData != null && 
            m_CurrentWeaponIndex < (int)WeaponType.Melee && 
            m_CurrentWeaponIndex != WEAPONINDEX_NONE)
        {
            switch (m_CurrentWeaponData.m_IKType)
            {
                case WeaponData.IKType.DualArm:
                case WeaponData.IKType.ShoulderMounted:
                    return (m_Weapons[(int)WeaponData.EquipPosition.LeftArm].m_TargetA.position + m_Weapons[(int)WeaponData.EquipPosition.RightArm].m_TargetA.position) * 0.5f;

                case WeaponData.IKType.SingleArm:
                case WeaponData.IKType.Rifle:
                case WeaponData.IKType.HeavyTwoHanded:
				case WeaponData.IKType.Bazooka:
                    return m_Weapons[(int)WeaponData.EquipPosition.RightArm].m_TargetA.position;
            }
        }
        return transform.position;
    }

    /// <summary>
    /// Keeps aim points at least 5 units away horizontally, so the IK never has to aim at something
    /// almost inside the player.
    /// </summary>
    public Vector3 AdjustCloseTargetPosition(Vector3 _Pos)
    {
        if (m_CurrentWeaponData != null && 
            m_CurrentWeaponIndex < (int)WeaponType.Melee && 
            m_CurrentWeaponIndex != WEAPONINDEX_NONE)
        {
            switch (m_CurrentWeaponData.m_IKType)
            {
                case WeaponData.IKType.SingleArm:
                case WeaponData.IKType.DualArm:
                case WeaponData.IKType.Rifle:
                case WeaponData.IKType.ShoulderMounted:
				case WeaponData.IKType.Bazooka:
                    // This is the horizontal (XZ) distance from the player to the point. Height is
                    // ignored.
                    float fVerticalDistance = (_Pos - transform.position).MagnitudeXZ();
                    if (fVerticalDistance < 5.0f)
                    {
                        Vector3 xzDirection = (_Pos - transform.position).WithY(0.0f).normalized;
                        // The point is moved to 5 units out along the same horizontal direction,
                        // keeping its height. For example, a point 2 units ahead at height 3
                        // becomes a point 5 units ahead at height 3. A point straight above the
                        // player has a zero direction and ends up over the player.
                        _Pos = transform.position.WithY(_Pos.y) + xzDirection * 5.0f;
                    }
                    break;
                case WeaponData.IKType.HeavyTwoHanded:
                    // Heavy two-handed weapons measure from whichever of the weapon end or the
                    // spine base is closer to the point.
                    float dist = Mathf.Min((GetWeaponEndPos() - _Pos).MagnitudeXZ(), (m_PlayerControl.SpineBaseBone().position - _Pos).MagnitudeXZ());
                    if (dist < 5.0f)
                    {
                        // The point is pushed along the spine's flat forward by the shortfall and
                        // raised by half of it. For example, a distance of 2 adds 3 units forward
                        // and 1.5 units up.
                        Vector3 move = m_PlayerControl.SpineBaseBone().forward.WithY(0.0f).normalized * (5.0f - dist);
                        move += Vector3.up * ((5.0f - dist) * 0.5f);
                        _Pos += move;
                    }
                    break;
            }
        }
        return _Pos;
    }

    /// <summary>
    /// Maps the pitch and yaw angles from each adjust's angle range onto its spine rotation
    /// amounts. The results are used as the fraction of each angle given to the spine.
    /// </summary>
    private Vector2 CalculateSpineRotationAmounts(float _VertAngle, float _HorzAngle, IKTargetAdjust _YawAdjust, IKTargetAdjust _PitchAdjust)
    {
        Vector2 spineRotation = Vector2.zero;
        spineRotation.x = _VertAngle.RemapValueInRange(_PitchAdjust.m_MinAngle, _PitchAdjust.m_MaxAngle, _PitchAdjust.m_SpineRotationAmountAtMin, _PitchAdjust.m_SpineRotationAmountAtMax);
        spineRotation.y = _HorzAngle.RemapValueInRange(_YawAdjust.m_MinAngle, _YawAdjust.m_MaxAngle, _YawAdjust.m_SpineRotationAmountAtMin, _YawAdjust.m_SpineRotationAmountAtMax);
        return spineRotation;
    }

    /// <summary>
    /// Dispatches to the solver for the weapon's IK type. It returns false, and leaves
    /// m_IKFinalisationInfo untouched, for any other type.
    /// </summary>
    bool HandleIK(Vector3 _Pos)
    {
        switch (m_CurrentWeaponData.m_IKType)
        {
            case WeaponData.IKType.SingleArm:
            case WeaponData.IKType.DualArm:
                HandleSingleArmIK(_Pos);
                return true;
            case WeaponData.IKType.ShoulderMounted:
                HandleShoulderMountedIK(_Pos);
                return true;
            case WeaponData.IKType.Rifle:
			case WeaponData.IKType.HeavyTwoHanded:
			case WeaponData.IKType.Bazooka:
                HandleTwoHandedIK(_Pos);
                return true;
			default:
		        break;
        }
        return false;
    }

    /// <summary>
    /// Computes free-aim angles from the weapon to the point, scaling the pitch by the
    /// camera-to-weapon multiplier and clamping it to the weapon's vertical limits. It also
    /// rewrites the stored target height to match.
    /// </summary>
    Vector3 GetAdjustedFreeAimAngles(Vector3 _Pos, Vector3 _WeaponPos)
    {
        Vector3 angles = GetXYAngles(_Pos - _WeaponPos).WrapAngleDegreesSigned();
        if (angles.x < 0.0f)
        {
            // A negative pitch is multiplied. For example, with a multiplier of 2, -10 becomes
            // -20.
            angles.x *= m_CurrentWeaponData.m_VerticalAngleData.m_CameraToWeaponMultiplier;
        }
        else
        {
            float fMinCamera = angles.x;
            // A positive pitch is divided, but never allowed to grow. With a multiplier of 2, 10
            // becomes 5. With 0.5, the result 20 is capped back to 10.
            angles.x /= m_CurrentWeaponData.m_VerticalAngleData.m_CameraToWeaponMultiplier;
            if (angles.x > fMinCamera)
            {
                angles.x = fMinCamera;
            }
        }

        // After subtracting the offset, the pitch is clamped to the range from -m_Max to -m_Min.
        angles.x = Mathf.Clamp(angles.x - m_CurrentWeaponData.m_VerticalAngleData.m_Offset, - m_CurrentWeaponData.m_VerticalAngleData.m_Max, - m_CurrentWeaponData.m_VerticalAngleData.m_Min);

        float dist = (_Pos - _WeaponPos).MagnitudeXZ();
        // The target height is rebuilt from the final pitch. For example, 10 degrees over a
        // horizontal distance of 20 gives about 3.53, so the target sits about 3.53 below the
        // weapon.
        float yOffset = Mathf.Tan(angles.x * Mathf.Deg2Rad) * dist;

        m_IKFinalisationInfo.m_TargetPos.y = _WeaponPos.y - yOffset;

        return angles;
    }

    /// <summary>
    /// Solves right-arm aim for single and dual arm weapons by splitting the needed pitch and yaw
    /// between the spine and the arm.
    /// </summary>
    void HandleSingleArmIK(Vector3 _Pos)
    {
        IKTargetAdjust yawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_YawAdjust;
        IKTargetAdjust pitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_PitchAdjust;

        Vector3 weaponPos = m_Weapons[(int)WeaponData.EquipPosition.RightArm].m_TargetA.position;
        Vector3 angles;
        // Without any lock, the pitch comes from free-aim angles. Otherwise, the pitch is taken
        // toward the stored target position and the yaw toward _Pos.
        if (!AllowAnyLock())
        {
            angles = GetAdjustedFreeAimAngles(_Pos, weaponPos);
        }
        else
        {
            Vector3 desiredAngles = GetXYAngles(m_IKFinalisationInfo.m_TargetPos - weaponPos).WrapAngleDegreesSigned();
            angles = GetXYAngles(_Pos - weaponPos).WrapAngleDegreesSigned();
            angles.x = desiredAngles.x;
        }

        Vector3 desiredSpineYRotation = angles;
        // The yaw is made relative to the bot root's facing, so it means how far the upper body
        // must turn.
        desiredSpineYRotation.y = (Mathf.DeltaAngle(m_PlayerInterface.m_PlayerControlClient.GetBotRootYRotation(), angles.y)).WrapAngleDegreesSigned();
        // While the weapon is not ready, the desired spine yaw is scaled by the aim blend, fading
        // it out with the aim pose.
        m_IKFinalisationInfo.m_DesiredSpineY = desiredSpineYRotation.y * (m_IsWeaponReady ? 1.0f : m_AimBlendMultiplier);
        
        var remainingSpineAngle = CalculateSpineRotationAmounts(desiredSpineYRotation.x, desiredSpineYRotation.y, yawAdjust, pitchAdjust);
        // The arm takes the share the spine does not, clamped to the arm's limits. For example, a
        // yaw of 40 with a spine fraction of 0.25 gives an arm share of 30. With a yaw limit of
        // 20, the arm gets 20.
        float clampedHand_X = Mathf.Clamp(desiredSpineYRotation.x * (1.0f - remainingSpineAngle.x), pitchAdjust.m_MinAngle, pitchAdjust.m_MaxAngle);
        float clampedHand_Y = Mathf.Clamp(desiredSpineYRotation.y * (1.0f - remainingSpineAngle.y), yawAdjust.m_MinAngle, yawAdjust.m_MaxAngle);
        // The spine takes whatever the arm could not. Continuing the example, 40 - 20 leaves 20
        // for the spine.
        desiredSpineYRotation.x = (desiredSpineYRotation.x - clampedHand_X).WrapAngleDegreesSigned();
        desiredSpineYRotation.y = (desiredSpineYRotation.y - clampedHand_Y).WrapAngleDegreesSigned();

        m_PlayerControl.SetAimSpineAdjustValues(desiredSpineYRotation.x, desiredSpineYRotation.y);

        // These arm rotations are what FinaliseTargeting later remaps into hand and elbow targets.
        m_IKFinalisationInfo.m_IsValid = true;
        m_IKFinalisationInfo.m_ArmRotX = clampedHand_X;
        m_IKFinalisationInfo.m_ArmRotY = clampedHand_Y;
    }

    /// <summary>
    /// Shoulder-mounted weapons aim from the midpoint of both weapon origins and use the left arm's
    /// limits. The arm rotations are not stored, because finalising points the weapons directly.
    /// </summary>
    void HandleShoulderMountedIK(Vector3 _Pos)
    {
        IKTargetAdjust yawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.LeftArm].m_YawAdjust;
        IKTargetAdjust pitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.LeftArm].m_PitchAdjust;

        Vector3 weaponPos = (m_Weapons[(int)WeaponData.EquipPosition.LeftArm].m_Origin.position + m_Weapons[(int)WeaponData.EquipPosition.RightArm].m_Origin.position) * 0.5f;
        // This path has no free-aim branch. The pitch always comes from the stored target
        // position.
        Vector3 desiredAngles = GetXYAngles(m_IKFinalisationInfo.m_TargetPos - weaponPos).WrapAngleDegreesSigned();
        Vector3 angles = GetXYAngles(_Pos - weaponPos).WrapAngleDegreesSigned();
        angles.x = desiredAngles.x;

        Vector3 desiredSpineYRotation = angles;
        desiredSpineYRotation.y = (Mathf.DeltaAngle(m_PlayerInterface.m_PlayerControlClient.GetBotRootYRotation(), angles.y)).WrapAngleDegreesSigned();
        m_IKFinalisationInfo.m_DesiredSpineY = desiredSpineYRotation.y * (m_IsWeaponReady ? 1.0f : m_AimBlendMultiplier);

        var remainingSpineAngle = CalculateSpineRotationAmounts(desiredSpineYRotation.x, desiredSpineYRotation.y, yawAdjust, pitchAdjust);
        float clampedHand_X = Mathf.Clamp(desiredSpineYRotation.x * (1.0f - remainingSpineAngle.x), pitchAdjust.m_MinAngle, pitchAdjust.m_MaxAngle);
        float clampedHand_Y = Mathf.Clamp(desiredSpineYRotation.y * (1.0f - remainingSpineAngle.y), yawAdjust.m_MinAngle, yawAdjust.m_MaxAngle);
        desiredSpineYRotation.x = (desiredSpineYRotation.x - clampedHand_X).WrapAngleDegreesSigned();
        desiredSpineYRotation.y = (desiredSpineYRotation.y - clampedHand_Y).WrapAngleDegreesSigned();

        m_PlayerControl.SetAimSpineAdjustValues(desiredSpineYRotation.x, desiredSpineYRotation.y);

        m_IKFinalisationInfo.m_IsValid = true;
    }

    void HandleTwoHandedIK(Vector3 _Pos)
    {
        // The right weapon origin's local rotation is reset before the weapon position is
        // measured.
        m_Weapons[(int)WeaponData.EquipPosition.RightArm].m_Origin.localRotation = Quaternion.identity;

        IKTargetAdjust yawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_YawAdjust;
        IKTargetAdjust pitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_PitchAdjust;

        Vector3 weaponPos = m_Weapons[(int)WeaponData.EquipPosition.RightArm].m_TargetA.position;
        Vector3 angles;
        if (!AllowAnyLock())
        {
            angles = GetAdjustedFreeAimAngles(_Pos, weaponPos);
        }
        else
        {
            Vector3 desiredAngles = GetXYAngles(m_IKFinalisationInfo.m_TargetPos - weaponPos).WrapAngleDegreesSigned();
            angles = GetXYAngles(_Pos - weaponPos).WrapAngleDegreesSigned();
            angles.x = desiredAngles.x;
        }

        Vector3 desiredSpineYRotation = angles;
        desiredSpineYRotation.y = (Mathf.DeltaAngle(m_PlayerInterface.m_PlayerControlClient.GetBotRootYRotation(), angles.y)).WrapAngleDegreesSigned();
        m_IKFinalisationInfo.m_DesiredSpineY = desiredSpineYRotation.y * (m_IsWeaponReady ? 1.0f : m_AimBlendMultiplier);
        
        var remainingSpineAngle = CalculateSpineRotationAmounts(desiredSpineYRotation.x, desiredSpineYRotation.y, yawAdjust, pitchAdjust);
        float clampedHand_X = Mathf.Clamp(desiredSpineYRotation.x * (1.0f - remainingSpineAngle.x), pitchAdjust.m_MinAngle, pitchAdjust.m_MaxAngle);
        float clampedHand_Y = Mathf.Clamp(desiredSpineYRotation.y * (1.0f - remainingSpineAngle.y), yawAdjust.m_MinAngle, yawAdjust.m_MaxAngle);
        desiredSpineYRotation.x = (desiredSpineYRotation.x - clampedHand_X).WrapAngleDegreesSigned();
        desiredSpineYRotation.y = (desiredSpineYRotation.y - clampedHand_Y).WrapAngleDegreesSigned();

        m_PlayerControl.SetAimSpineAdjustValues(desiredSpineYRotation.x, desiredSpineYRotation.y);

        m_IKFinalisationInfo.m_IsValid = true;
        m_IKFinalisationInfo.m_ArmRotX = clampedHand_X;
        m_IKFinalisationInfo.m_ArmRotY = clampedHand_Y;
    }

    /// <summary>
    /// Blends the spine yaw used by animation between its current value and the IK result, using
    /// the aim blend. With a blend of 0 it returns the starting value, and with 1 it returns the
    /// negated spine Y adjust.
    /// </summary>
    public float CalcAimSpineY(float aimSpineY)
    {
        // With no valid IK this frame, the incoming value passes through unchanged.
        if (!m_IKFinalisationInfo.m_IsValid)
        {
            return aimSpineY;
        }
        else if (m_IsWeaponReady)
        {
            // When ready, the blend starts from the negated desired spine yaw instead of the
            // incoming animated value.
            return (Mathf.LerpAngle(-m_IKFinalisationInfo.m_DesiredSpineY, 
                                    -m_PlayerControl.AimSpineYAdjust(),
                                    m_AimBlendMultiplier)).WrapAngleDegreesSigned();
        }
        else
        {
            return (Mathf.LerpAngle(aimSpineY, 
                                    -m_PlayerControl.AimSpineYAdjust(),
                                    m_AimBlendMultiplier)).WrapAngleDegreesSigned();
        }
    }

    /// <summary>
    /// Must run after HandleAiming has filled m_IKFinalisationInfo. It drives the head look and
    /// then places the limbs for the current IK type.
    /// </summary>
    public void FinaliseTargeting()
    {
        if (!m_IKFinalisationInfo.m_IsValid ||
            !IsWeaponReady())
        {
            // When not aiming, the head-look blend target goes to 0, and m_HeadLookPosition keeps
            // its last value, so the head eases out from the last aimed point.
            m_HeadLookBlend.Set(0.0f, 0.25f, 0.0f);
        }
        else
        {
            m_HeadLookBlend.Set(1.0f, 0.25f, 0.0f);
            m_HeadLookPosition = m_IKFinalisationInfo.m_TargetPos;
        }
        m_HeadLookBlend.Update();
        m_PlayerControl.HeadLook(m_HeadLookPosition, m_HeadLookBlend.m_CurrentVal);
        
        // Head look is still updated above when IK is invalid. Only the limb placement is skipped.
        if (!m_IKFinalisationInfo.m_IsValid)
        {
            return;
        }

        switch (m_CurrentWeaponData.m_IKType)
        {
            case WeaponData.IKType.SingleArm:
                FinaliseSingleArmIK();
                break;
            case WeaponData.IKType.DualArm:
                FinaliseDualArmIK();
                break;
            case WeaponData.IKType.ShoulderMounted:
                FinaliseShoulderMountedIK();
                break;
            case WeaponData.IKType.Rifle:
            case WeaponData.IKType.HeavyTwoHanded:
                FinaliseTwoHandedIK();
                break;
			case WeaponData.IKType.Bazooka:
                FinaliseBazookaIK();
                break;
        }
    }

    /// <summary>
    /// Turns the stored arm rotations into right-arm hand and elbow targets, solves the arm
    /// weighted by the aim blend, then turns the forearm toward the target.
    /// </summary>
    private void FinaliseSingleArmIK()
    {
        IKTargetAdjust yawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_YawAdjust;
        IKTargetAdjust pitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_PitchAdjust;

        // The arm angles are remapped from the arm limits onto 0 to 1, and these values pick
        // positions between the at-min and at-max targets.
        float pitchBlend = m_IKFinalisationInfo.m_ArmRotX.RemapValueInRange(pitchAdjust.m_MinAngle, pitchAdjust.m_MaxAngle, 0.0f, 1.0f);
        float yawBlend = m_IKFinalisationInfo.m_ArmRotY.RemapValueInRange(yawAdjust.m_MinAngle, yawAdjust.m_MaxAngle, 0.0f, 1.0f);
        
        Vector3 handPos = Vector3.Lerp(yawAdjust.m_HandTargetAtMin, yawAdjust.m_HandTargetAtMax, yawBlend);
        // The yaw and pitch contributions are added together, so each adjust's targets act as
        // offsets that combine.
        handPos += Vector3.Lerp(pitchAdjust.m_HandTargetAtMin, pitchAdjust.m_HandTargetAtMax, pitchBlend);
        m_PlayerControl.RightArmIK().IKLimb().SetHandTargetPosition(handPos);

        handPos = Vector3.Lerp(yawAdjust.m_ElbowTargetAtMin, yawAdjust.m_ElbowTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(pitchAdjust.m_ElbowTargetAtMin, pitchAdjust.m_ElbowTargetAtMax, pitchBlend);
        m_PlayerControl.RightArmIK().IKLimb().SetElbowTargetPosition(handPos);

        // The IK weight equals the aim blend, so the arm eases between its animated pose and the
        // aim pose.
        m_PlayerControl.RightArmIK().IKLimb().CalculateIK(m_AimBlendMultiplier);

        PointTransformAtTarget((int)WeaponData.EquipPosition.RightArm, m_PlayerControl.RightArmIK().IKLimb().ForeArmTransform(),	
                                m_IKFinalisationInfo.m_TargetPos, Vector3.forward, -90.0f);
    }

    /// <summary>
    /// Solves both arms. The blend values come from the right arm's limits and are reused for the
    /// left arm's targets.
    /// </summary>
    private void FinaliseDualArmIK()
    {
        IKTargetAdjust rightYawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_YawAdjust;
        IKTargetAdjust rightPitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_PitchAdjust;
        IKTargetAdjust leftYawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.LeftArm].m_YawAdjust;
        IKTargetAdjust leftPitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.LeftArm].m_PitchAdjust;

        float pitchBlend = m_IKFinalisationInfo.m_ArmRotX.RemapValueInRange(rightPitchAdjust.m_MinAngle, rightPitchAdjust.m_MaxAngle, 0.0f, 1.0f);
        float yawBlend = m_IKFinalisationInfo.m_ArmRotY.RemapValueInRange(rightYawAdjust.m_MinAngle, rightYawAdjust.m_MaxAngle, 0.0f, 1.0f);
        
        Vector3 handPos = Vector3.Lerp(rightYawAdjust.m_HandTargetAtMin, rightYawAdjust.m_HandTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(rightPitchAdjust.m_HandTargetAtMin, rightPitchAdjust.m_HandTargetAtMax, pitchBlend);
        m_PlayerControl.RightArmIK().IKLimb().SetHandTargetPosition(handPos);

        handPos = Vector3.Lerp(rightYawAdjust.m_ElbowTargetAtMin, rightYawAdjust.m_ElbowTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(rightPitchAdjust.m_ElbowTargetAtMin, rightPitchAdjust.m_ElbowTargetAtMax, pitchBlend);
        m_PlayerControl.RightArmIK().IKLimb().SetElbowTargetPosition(handPos);

        m_PlayerControl.RightArmIK().IKLimb().CalculateIK(m_AimBlendMultiplier);

        // Each forearm is turned toward the target with its own final angle argument: 180 for the
        // right and 0 for the left.
        PointTransformAtTarget((int)WeaponData.EquipPosition.RightArm, m_PlayerControl.RightArmIK().IKLimb().ForeArmTransform(),	
                                m_IKFinalisationInfo.m_TargetPos, Vector3.forward, 180.0f);

        handPos = Vector3.Lerp(leftYawAdjust.m_HandTargetAtMin, leftYawAdjust.m_HandTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(leftPitchAdjust.m_HandTargetAtMin, leftPitchAdjust.m_HandTargetAtMax, pitchBlend);
        m_PlayerControl.LeftArmIK().IKLimb().SetHandTargetPosition(handPos);

        handPos = Vector3.Lerp(leftYawAdjust.m_ElbowTargetAtMin, leftYawAdjust.m_ElbowTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(leftPitchAdjust.m_ElbowTargetAtMin, leftPitchAdjust.m_ElbowTargetAtMax, pitchBlend);
        m_PlayerControl.LeftArmIK().IKLimb().SetElbowTargetPosition(handPos);

        m_PlayerControl.LeftArmIK().IKLimb().CalculateIK(m_AimBlendMultiplier);

        PointTransformAtTarget((int)WeaponData.EquipPosition.LeftArm, m_PlayerControl.LeftArmIK().IKLimb().ForeArmTransform(), 
                                m_IKFinalisationInfo.m_TargetPos, Vector3.forward, 0.0f);
    }

    /// <summary>
    /// Shoulder weapons skip arm IK and just point both weapons at the target, passing Vector3.up
    /// as the up direction.
    /// </summary>
    private void FinaliseShoulderMountedIK()
    {
        PointWeaponAtTarget((int)WeaponData.EquipPosition.LeftArm, m_IKFinalisationInfo.m_TargetPos, Vector3.up);
        PointWeaponAtTarget((int)WeaponData.EquipPosition.RightArm, m_IKFinalisationInfo.m_TargetPos, Vector3.up);
    }

    /// <summary>
    /// Places the right hand and elbow and points the weapon from the right hand. The left arm only
    /// gets an elbow target before its solve.
    /// </summary>
    private void FinaliseTwoHandedIK()
    {
        IKTargetAdjust rightYawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_YawAdjust;
        IKTargetAdjust rightPitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_PitchAdjust;
        IKTargetAdjust leftYawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.LeftArm].m_YawAdjust;
        IKTargetAdjust leftPitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.LeftArm].m_PitchAdjust;

        float pitchBlend = m_IKFinalisationInfo.m_ArmRotX.RemapValueInRange(rightPitchAdjust.m_MinAngle, rightPitchAdjust.m_MaxAngle, 0.0f, 1.0f);
        float yawBlend = m_IKFinalisationInfo.m_ArmRotY.RemapValueInRange(rightYawAdjust.m_MinAngle, rightYawAdjust.m_MaxAngle, 0.0f, 1.0f);
        
        Vector3 handPos = Vector3.Lerp(rightYawAdjust.m_HandTargetAtMin, rightYawAdjust.m_HandTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(rightPitchAdjust.m_HandTargetAtMin, rightPitchAdjust.m_HandTargetAtMax, pitchBlend);
        m_PlayerControl.RightArmIK().IKLimb().SetHandTargetPosition(handPos);

        handPos = Vector3.Lerp(rightYawAdjust.m_ElbowTargetAtMin, rightYawAdjust.m_ElbowTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(rightPitchAdjust.m_ElbowTargetAtMin, rightPitchAdjust.m_ElbowTargetAtMax, pitchBlend);
        m_PlayerControl.RightArmIK().IKLimb().SetElbowTargetPosition(handPos);

        m_PlayerControl.RightArmIK().IKLimb().CalculateIK(m_AimBlendMultiplier);

        PointTransformAtTarget((int)WeaponData.EquipPosition.RightArm, m_PlayerControl.RightArmIK().IKLimb().HandTransform(),	
                                m_IKFinalisationInfo.m_TargetPos, Vector3.forward, -90.0f);

        handPos = Vector3.Lerp(leftYawAdjust.m_ElbowTargetAtMin, leftYawAdjust.m_ElbowTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(leftPitchAdjust.m_ElbowTargetAtMin, leftPitchAdjust.m_ElbowTargetAtMax, pitchBlend);
        m_PlayerControl.LeftArmIK().IKLimb().SetElbowTargetPosition(handPos);

        m_PlayerControl.LeftArmIK().IKLimb().CalculateIK(m_AimBlendMultiplier);
    }

    /// <summary>
    /// Follows the two-handed solve, but aims with PointBazookaAtTarget from the right hand, then
    /// solves the left arm from an elbow target only.
    /// </summary>
    private void FinaliseBazookaIK()
    {
        IKTargetAdjust leftYawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.LeftArm].m_YawAdjust;
        IKTargetAdjust leftPitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.LeftArm].m_PitchAdjust;
        IKTargetAdjust rightYawAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_YawAdjust;
        IKTargetAdjust rightPitchAdjust = m_IKInfo[(int)WeaponData.EquipPosition.RightArm].m_PitchAdjust;

        float pitchBlend = m_IKFinalisationInfo.m_ArmRotX.RemapValueInRange(rightPitchAdjust.m_MinAngle, rightPitchAdjust.m_MaxAngle, 0.0f, 1.0f);
        float yawBlend = m_IKFinalisationInfo.m_ArmRotY.RemapValueInRange(rightYawAdjust.m_MinAngle, rightYawAdjust.m_MaxAngle, 0.0f, 1.0f);
        
        Vector3 handPos = Vector3.Lerp(rightYawAdjust.m_HandTargetAtMin, rightYawAdjust.m_HandTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(rightPitchAdjust.m_HandTargetAtMin, rightPitchAdjust.m_HandTargetAtMax, pitchBlend);
        m_PlayerControl.RightArmIK().IKLimb().SetHandTargetPosition(handPos);

        handPos = Vector3.Lerp(rightYawAdjust.m_ElbowTargetAtMin, rightYawAdjust.m_ElbowTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(rightPitchAdjust.m_ElbowTargetAtMin, rightPitchAdjust.m_ElbowTargetAtMax, pitchBlend);
        m_PlayerControl.RightArmIK().IKLimb().SetElbowTargetPosition(handPos);

        m_PlayerControl.RightArmIK().IKLimb().CalculateIK(m_AimBlendMultiplier);

        PointBazookaAtTarget((int)WeaponData.EquipPosition.RightArm, m_PlayerControl.RightArmIK().IKLimb().HandTransform(), m_IKFinalisationInfo.m_TargetPos);

        handPos = Vector3.Lerp(leftYawAdjust.m_ElbowTargetAtMin, leftYawAdjust.m_ElbowTargetAtMax, yawBlend);
        handPos += Vector3.Lerp(leftPitchAdjust.m_ElbowTargetAtMin, leftPitchAdjust.m_ElbowTargetAtMax, pitchBlend);
        m_PlayerControl.LeftArmIK().IKLimb().SetElbowTargetPosition(handPos);

        m_PlayerControl.LeftArmIK().IKLimb().CalculateIK(m_AimBlendMultiplier);

    }
}
