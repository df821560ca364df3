/*
 * Client-side weapon control for one player: Start caches sibling components and resets attack
 * state, and Update drives each frame's timers, weapon switching, input, weapon behaviour and
 * animation. When the requested weapon index differs from the current one, HandleWeaponChange
 * swaps weapons, sets m_WaitingForRestoreWeaponState and calls RequestWeaponState; the
 * RestoreWeaponState RPC then rebuilds the ammo, charge or overheat state and clears that flag.
 * Shots are queued with AddPendingProjectile and drained by FirePendingProjectiles, which fires
 * those that are due, plays effects and sends the attack RPCs. UpdateMuzzleAndWeaponDirection
 * averages the weapons' target points into the muzzle position and aim direction kept by
 * PlayerTargeting.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class WeaponControlClient : WeaponControl
{
    /// <summary>
    /// base.Start runs first, then the vehicle interface gets its ground vehicle through an
    /// explicit cast of m_PlayerControl to PlayerControlClient, which throws if the control is of
    /// another type.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        m_GroundVehicleInterface.SetClient(((PlayerControlClient)m_PlayerControl).GroundVehicle);

        RegisterAnimationHandlers();

        // Camera.main is tried first, with a tag lookup as the fallback; if neither finds a
        // camera, m_Camera stays null.
        m_Camera = null;
        if(Camera.main)
        {
            m_Camera = Camera.main.gameObject;
        }
        else
        {
            m_Camera = GameObject.FindGameObjectWithTag("MainCamera");
        }

        m_PlayerTargeting = GetComponent<PlayerTargeting>();
        m_NetClient = GetComponent<NetPlayerClient>();

        // A missing component is only logged; Start carries on and leaves the field null.
        m_CombatEffect = GetComponent<CombatEffect>();
        if (m_CombatEffect == null)
        {
            Logging.Logger.Error<GameLog>(GameLog.PLAYER, new object[] { "WeaponControl Start: failed to get CombatEffect" });
        }

        m_MultiPointRaycast = GetComponent<MultiPointRaycast>();
        if (m_MultiPointRaycast == null)
        {
            Logging.Logger.Error<GameLog>(GameLog.PLAYER, new object[] { "WeaponControl Start: failed to get MultiPointRaycast" });
        }

        m_HealthComponent = GetComponent<HealthComponent>();
        if (m_HealthComponent == null)
        {
            Logging.Logger.Error<GameLog>(GameLog.PLAYER, new object[] { "WeaponControl Start: failed to get HealthComponent" });
        }

        // Starts targeting with no weapon and physical damage, the same call HandleWeaponChange
        // makes when nothing is equipped.
        m_PlayerTargeting.HandleWeaponChange(null, ModuleEffect.DamageType.Physical);

        // Puts the attack stages, overheat and charge states and dual-fire counters back to their
        // idle values so the first Update begins from a neutral state.
        m_AttackActioned = AttackStage.Attack_None;
        m_AttackSpecial = AttackStage.Attack_None;
        m_IsWeaponReady = false;
        m_IsHardLocking = false;
        m_ICR = 100f;
        m_CurrentAttackIndex = 0;
        m_LastDualWeaponFired = 0;
        m_LastDualTracerFired = 0;
        CurrentOverheatState = OverheatState.Idle;
        CurrentChargeState = ChargeState.Idle;
        m_ReleasedFireDuringReload = false;
        m_AimBlendMultiplier = 0f;
        m_WaitingForRestoreWeaponState = false;
    }

    /// <summary>
    /// RPC that rebuilds the current weapon's firing state. A call is dropped when no weapon is
    /// held or when it names a weapon other than the one held.
    /// </summary>
    [RPC]
    void RestoreWeaponState(int weaponIndex, int weaponState, float stateValue, float stateTimer)
    {
        if (m_CurrentWeaponIndex == WEAPONINDEX_NONE)
        {
            return;
        }
        else if(weaponIndex != m_CurrentWeaponIndex)
        {
            return;
        }

        // Drops a repeat of the last applied index, state and value unless a restore is awaited;
        // stateTimer is not compared, so a repeat that differs only in its timer is also dropped.
        if (weaponIndex == m_LastRestoreWeaponStateWeaponIndex &&
            weaponState == m_LastRestoreWeaponStateState &&
            stateValue == m_LastRestoreWeaponStateValue &&
            m_WaitingForRestoreWeaponState == false)
        {
            return;
        }

        m_LastRestoreWeaponStateWeaponIndex = weaponIndex;
        m_LastRestoreWeaponStateState = weaponState;
        m_LastRestoreWeaponStateValue = stateValue;

        // weaponState is cast to the enum of the weapon's fire type. stateValue is the clip count
        // for Ammo (truncated to int) and the heat factor for Overheat, and the Charge branch does
        // not use it.
        switch (m_CurrentWeaponData.m_FireType)
        {
            case WeaponData.FireType.Ammo:
                m_AmmoState = (AmmoState)weaponState;
                AmmoInClip = (int)stateValue;

                switch (m_AmmoState)
                {
                    case AmmoState.Idle:
                        m_CanAttack = true;
                        break;
                    case AmmoState.Firing:    //restoring into firing state would skip triggering the attack so assume reloading
                        Logging.Logger.Error<GameLog>(GameLog.PLAYER, new object[] { "WeaponControl RestoreWeaponState AmmoState is Firing, invalid setting to reloading." });
                        m_AmmoState = AmmoState.Reloading;
                        // Back-dating m_LastAttackTime by stateTimer makes the elapsed time carry
                        // on from the reported timer rather than restarting at zero.
                        m_LastAttackTime = Time.time - stateTimer;
                        m_StartAttackTime = m_LastAttackTime;
                        m_CanAttack = false;
                        break;
                    case AmmoState.Reloading:
                        // stateTimer is taken as the reload time still remaining: with
                        // m_ReloadTime 3 and stateTimer 1, m_LastAttackTime becomes now minus 2,
                        // so 2 seconds count as already elapsed.
                        m_LastAttackTime = Time.time - (m_CurrentWeaponData.m_ReloadTime - stateTimer);
                        m_StartAttackTime = m_LastAttackTime;
                        // A partly filled clip may still fire during a reload; only an empty clip
                        // blocks attacks.
                        if (AmmoInClip != 0)
                        {
                            m_CanAttack = true;
                        }
                        else
                        {
                            m_CanAttack = false;
                        }
                        m_ReleasedFireDuringReload = true;
                        break;
                }
                break;
            case WeaponData.FireType.Charge:
                // For Charge weapons a reported Charging state is turned into Reloading that
                // starts now, and stateTimer is ignored; both charge factors are always zeroed.
                m_ChargeState = (ChargeState)weaponState;

                switch (m_ChargeState)
                {
                    case ChargeState.Idle:
                        CanAttack = true;
                        m_CurrentOverheatChargeFactor = 0f;
                        m_StartingOverheatChargeFactor = 0f;
                        break;
                    case ChargeState.Charging:
                        Logging.Logger.Error<GameLog>(GameLog.PLAYER, new object[] { "WeaponControl RestoreWeaponState ChargeState is Charging, invalid setting to reloading." });
                        m_LastAttackTime = Time.time;
                        m_CurrentOverheatChargeFactor = 0f;
                        m_StartingOverheatChargeFactor = 0f;
                        m_StartAttackTime = 0f;
                        m_CanAttack = false;
                        m_ChargeState = ChargeState.Reloading;
                        break;
                    case ChargeState.Reloading:
                        m_LastAttackTime = Time.time - stateTimer;
                        m_CurrentOverheatChargeFactor = 0f;
                        m_StartingOverheatChargeFactor = 0f;
                        m_StartAttackTime = 0f;
                        m_CanAttack = false;
                        break;
                }
                break;
            case WeaponData.FireType.Overheat:
                m_OverheatState = (OverheatState)weaponState;

                switch (m_OverheatState)
                {
                    case OverheatState.Idle:
                        CanAttack = true;
                        m_CurrentOverheatChargeFactor = 0f;
                        m_StartingOverheatChargeFactor = 0f;
                        break;
                    case OverheatState.Firing:        //restoring into firing state would skip triggering the attack so assume reloading
                        Logging.Logger.Error<GameLog>(GameLog.PLAYER, new object[] { "WeaponControl RestoreWeaponState OverheatState is Firing, invalid setting to reloading." });
                        m_OverheatState = OverheatState.Reloading;
                        m_ReleasedFireDuringReload = false;
                        m_LastAttackTime = Time.time;
                        // The heat factor reported by stateValue is kept as both the current and
                        // the starting factor, so cooling continues from that heat level.
                        m_CurrentOverheatChargeFactor = stateValue;
                        m_StartingOverheatChargeFactor = stateValue;
                        m_StartAttackTime = 0f;
                        m_CanAttack = false;
                        break;
                    case OverheatState.Reloading:
                        // Reloading is back-dated by stateTimer but leaves m_StartAttackTime at
                        // zero, unlike the Cooling branch below.
                        m_LastAttackTime = Time.time - stateTimer;
                        m_CurrentOverheatChargeFactor = stateValue;
                        m_StartingOverheatChargeFactor = stateValue;
                        m_StartAttackTime = 0f;
                        m_CanAttack = false;

                        //add cooling VFX
                        if (!IsVFXActive(ref m_VfxCooling, 0) && !IsVFXActive(ref m_VfxCooling, 1))
                        {
                            // The cooling effect is attached only when neither slot 0 nor slot 1
                            // has one active, so repeated restores don't stack effects. Dual
                            // weapons get it on both slots.
                            GameObject cooling = CoolingPrefab(false);
                            if (cooling != null)
                            {
                                if (m_DualWeapons)
                                {
                                    for (int dualIndex = 0; dualIndex < 2; dualIndex++)
                                    {
                                        AttachVFX(dualIndex, cooling, ref m_VfxCooling);
                                        AddAdditionalCoolingVFX(dualIndex, false);
                                    }
                                }
                                else
                                {
                                    AttachVFX(0, cooling, ref m_VfxCooling);
                                    AddAdditionalCoolingVFX(0, false);
                                }
                            }
                        }

                        break;
                    // Cooling back-dates m_StartAttackTime together with m_LastAttackTime, so both
                    // times measure from the same point.
                    case OverheatState.Cooling:
                        m_LastAttackTime = Time.time - stateTimer;
                        m_StartAttackTime = m_LastAttackTime;
                        m_CurrentOverheatChargeFactor = stateValue;
                        m_StartingOverheatChargeFactor = stateValue;
                        m_CanAttack = false;

                        //add cooling VFX
                        if (!IsVFXActive(ref m_VfxCooling, 0) && !IsVFXActive(ref m_VfxCooling, 1))
                        {
                            GameObject cooling = CoolingPrefab(false);
                            if (cooling != null)
                            {
                                if (m_DualWeapons)
                                {
                                    for (int dualIndex = 0; dualIndex < 2; dualIndex++)
                                    {
                                        AttachVFX(dualIndex, cooling, ref m_VfxCooling);
                                        AddAdditionalCoolingVFX(dualIndex, false);
                                    }
                                }
                                else
                                {
                                    AttachVFX(0, cooling, ref m_VfxCooling);
                                    AddAdditionalCoolingVFX(0, false);
                                }
                            }
                        }

                        break;
                }
                break;
        }

        // Cleared only after a restore has been applied; the early returns above leave a pending
        // wait in place.
        m_WaitingForRestoreWeaponState = false;
    }

    /// <summary>
    /// If the control currently playing on animation layer 0 has a weapon-specific mapping, the
    /// mapped clip for the current weapon is played. Frame matching is switched on only for that
    /// single PlayAnim call and switched off straight after.
    /// </summary>
    void HandleLayer0AnimChange()
    {
        AnimationController.LayerInfo info = m_RobotAnimationController.GetAnimationLayerInfo(0);
        if(info != null && m_WeaponAnimControlNames.ContainsKey(info.m_ControlName) == true)
        {
            m_RobotAnimationController.SetMatchFrame(true);
            m_RobotAnimationController.PlayAnim(GetWeaponSpecificAnimName(m_WeaponAnimControlNames[info.m_ControlName]), -1f);
            m_RobotAnimationController.SetMatchFrame(false);
        }
    }

    /// <summary>
    /// Order matters: the sniper teardown reads the outgoing m_CurrentWeaponData before
    /// base.HandleWeaponChange runs, and the per-attack timers and queue are reset only after it.
    /// </summary>
    protected override void HandleWeaponChange(bool playAnims = true)
    {
        m_PlayerControl.SetMeleeTargeting(false);

        if (m_CurrentWeaponData != null && m_CurrentWeaponData.IsSniperRifle())
        {
            if (m_SniperHudActive)
            {
                // The cloak-status message is sent only if the scope HUD was showing.
                // DontRequireReceiver keeps it from erroring when no component handles it.
                base.SendMessage("CloakStatusChange", SendMessageOptions.DontRequireReceiver);
            }
            m_SniperHudActive = false;
            m_SniperScopeReady = false;
            // Makes the robot model render again, since the scope state is being left.
            GameObjectExtensions.SetRenderState(m_PlayerControl.GetRobotObject(), true);
        }

        // The flag is set before the request so that the reply is applied even when it matches the
        // last restored values, because the duplicate check in RestoreWeaponState is skipped while
        // waiting.
        m_WaitingForRestoreWeaponState = true;
        RequestWeaponState(m_RequestedWeaponIndex);

        // Keeps the index held before the base call. The unequip branch uses it to check whether
        // the weapon being put away was the vehicle weapon.
        int lastWeaponIndex = m_CurrentWeaponIndex;
        base.HandleWeaponChange(playAnims);

        m_AttackActioned = AttackStage.Attack_None;
        m_AttackSpecial = AttackStage.Attack_None;
        m_LastAttackTime = 0f;
        m_StartAttackTime = 0f;
        m_LastTracerTime = 0f;
        // Shots still queued for the previous weapon are discarded and never fire.
        m_PendingProjectileList.Clear();

        // Equipping a non-vehicle weapon plays its spawn animation. When nothing is equipped
        // afterwards, the previous weapon's despawn animation plays, or "GenericWeaponDespawn" if
        // it has none. Either way the upper body is snapshotted if aiming was blended in, and the
        // blend is reset.
        if (playAnims)
        {
            if (m_CurrentWeaponData != null)
            {
                if (m_CurrentWeaponIndex != WEAPONINDEX_VEHICLEWEAPON)
                {
                    HandleLayer0AnimChange();

                    ForcePlayAnim(m_CurrentWeaponData.m_RobotSpawnAnim.m_AnimName, -1f);
                    if (m_AimBlendMultiplier > 0f)
                    {
                        SnapshotUpperBody();
                    }
                    m_AimBlendMultiplier = 0f;
                }
            }
            else
            {
                if (lastWeaponIndex != WEAPONINDEX_VEHICLEWEAPON)
                {
                    HandleLayer0AnimChange();

                    if (m_PreviousWeaponData.m_RobotDespawnAnim != null)
                    {
                        ForcePlayAnim(m_PreviousWeaponData.m_RobotDespawnAnim.m_AnimName, -1f);
                    }
                    else
                    {
                        ForcePlayAnim("GenericWeaponDespawn", -1f);
                    }
                    if (m_AimBlendMultiplier > 0f)
                    {
                        SnapshotUpperBody();
                    }
                    m_AimBlendMultiplier = 0f;
                }
            }
        }

        if (m_CurrentWeaponData != null)
        {
            // The WeaponChangeStart RPC goes to the server only when a weapon is now equipped and
            // a NetPlayerClient is present.
            if ((bool)m_NetClient)
            {
                uLink.NetworkView.Get(this).RPC("WeaponChangeStart", uLink.RPCMode.Server, new object[0]);
            }

            SetBaseCameraOffsets();
        }

        m_CurrentAttackIndex = 0;
        m_WeaponReadyTimer = 0f;
        m_IsWeaponReady = false;

        // m_IsSpawning is set only for a real, non-vehicle weapon whose switch plays animations.
        if (m_RequestedWeaponIndex != WEAPONINDEX_NONE && m_RequestedWeaponIndex != WEAPONINDEX_VEHICLEWEAPON && playAnims)
        {
            m_IsSpawning = true;
        }
        else
        {
            m_IsSpawning = false;
        }

        if (m_CurrentWeaponData)
        {
            // Targeting takes its damage type from the primary module at m_CurrentModuleIndex.
            m_PlayerTargeting.HandleWeaponChange(m_CurrentWeaponData, m_CurrentWeaponData.m_PrimaryModuleData[m_CurrentModuleIndex].m_DamageType);
        }
        else
        {
            m_PlayerTargeting.HandleWeaponChange(null, ModuleEffect.DamageType.Physical);
        }

        IGameUI.WeaponActivated();
    }

    protected override void Update()
    {
        // The previous frame's flag is saved and the flag cleared, so code later in the frame must
        // set it again. The check at the end of Update calls HandleEquipmentEnd once, on the frame
        // the animation stops.
        bool lastPlayingEquipmentAnim = m_PlayingEquipmentAnim;
        m_PlayingEquipmentAnim = false;

        m_IKFinalisationInfo.m_IsValid = false;

        base.Update();

        if (m_SpecialAttackTimer > 0)
        {
            m_SpecialAttackTimer -= Time.deltaTime;
        }

        HandleFOV();

        if (m_RequestedWeaponIndex != m_CurrentWeaponIndex)
        {
            // m_PlayAnimsOnWeaponChange goes back to true after use, so turning animations off
            // affects only one switch.
            HandleWeaponChange(m_PlayAnimsOnWeaponChange);
            m_PlayAnimsOnWeaponChange = true;
        }

        // Attack_Fired, set by FirePendingProjectiles, lasts only until the next Update reaches
        // this point, when it goes back to None.
        if (m_AttackActioned == AttackStage.Attack_Fired)
        {
            m_AttackActioned = AttackStage.Attack_None;
        }

        if (m_AttackSpecial == AttackStage.Attack_Fired)
        {
            m_AttackSpecial = AttackStage.Attack_None;
        }

        // Camera zoom is turned off only while a sniper rifle is held and aim is pressed.
        m_PlayerInterface.GetThirdPersonCamera().SetZoomEnabled(m_CurrentWeaponData && m_CurrentWeaponData.IsSniperRifle() && m_PlayerControl.HasPressedAim() ? false : true);

        HandleInput();

        UpdateWeaponBehaviour();

        HandleAnimation();

        // Readiness is read before the timer is reduced: a timer of 0.01 with a 0.016 second frame
        // still counts as ready this frame, ends at -0.006, and is not ready next frame.
        m_IsWeaponReady = m_WeaponReadyTimer > 0f;
        if (m_WeaponReadyTimer > 0f)
        {
            m_WeaponReadyTimer -= Time.deltaTime;
        }

        if (lastPlayingEquipmentAnim && !m_PlayingEquipmentAnim)
        {
            HandleEquipmentEnd();
        }
    }

    /// <summary>
    /// Does nothing without weapon data or a weapon index. Melee weapons use the player's own
    /// position and forward. Otherwise the A and B target points are averaged over all weapons; the
    /// muzzle is the average B and the direction runs from average A to average B.
    /// </summary>
    public void UpdateMuzzleAndWeaponDirection()
    {
        if (m_CurrentWeaponData && m_CurrentWeaponIndex != WEAPONINDEX_NONE)
        {
            if (m_CurrentWeaponData.IsMeleeWeapon())
            {
                m_PlayerTargeting.MuzzlePosition = transform.position;
                m_PlayerTargeting.WeaponDirection = transform.forward;
                return;
            }

            Vector3 targetASum = Vector3.zero;
            Vector3 targetBSum = Vector3.zero;
            int weaponCount;
            if (m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
            {
                weaponCount = m_GroundVehicleInterface.WeaponCount();
            }
            else
            {
                weaponCount = m_DualWeapons ? 2 : 1;
            }

            if (m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
            {
                for (int i = 0; i < weaponCount; i++)
                {
                    targetASum += m_GroundVehicleInterface.WeaponTargetA(i);
                    targetBSum += m_GroundVehicleInterface.WeaponTargetB(i);
                }
            }
            else
            {
                // Hand-held slots are read from slot 1 downward, so a single weapon uses only slot
                // 1 and dual weapons use slots 1 and 0. Example: B points (0,0,2) and (2,0,2)
                // average to a muzzle at (1,0,2).
                int slot = 1;
                for (int added = 0; added < weaponCount; added++)
                {
                    targetASum += m_Weapons[slot].m_TargetA.position;
                    targetBSum += m_Weapons[slot].m_TargetB.position;
                    slot--;
                }
            }
            // A vehicle with no weapons gives a count of zero, so the player's transform is used
            // and no division by zero occurs.
            if (weaponCount >= 1)
            {
                targetASum /= (float)weaponCount;
                targetBSum /= (float)weaponCount;
                m_PlayerTargeting.MuzzlePosition = targetBSum;
                m_PlayerTargeting.WeaponDirection = (targetBSum - targetASum).normalized;
            }
            else
            {
                m_PlayerTargeting.MuzzlePosition = transform.position;
                m_PlayerTargeting.WeaponDirection = transform.forward;
            }
        }
    }

    /// <summary>
    /// Adds count identical entries with the same target and flags; a count of zero or less adds
    /// nothing. A nonzero delay marks each entry as delayed, timed from m_LastAttackTime when
    /// FirePendingProjectiles runs.
    /// </summary>
    protected void AddPendingProjectile(int weaponIndex, Vector3 targetPos, int flags, int count = 1, float delay = 0f)
    {
        for (int i = 0; i < count; i++)
        {
            PendingProjectile item = new PendingProjectile();
            item.m_WeaponIndex = weaponIndex;
            item.m_TargetPos = targetPos;
            item.m_Flags = flags;

            if (delay != 0f)
            {
                item.m_DelayFire = true;
                item.m_DelayTime = delay;
            }

            m_PendingProjectileList.Add(item);
        }
    }

    /// <summary>
    /// Entries that are due are fired and collected, then removed after the loop so indices stay
    /// valid while it runs. A delayed entry waits until Time.time reaches m_LastAttackTime plus its
    /// delay. Firing one resets m_LastAttackTime, so three entries with delay 0.1 fire about 0.1
    /// seconds apart across later calls.
    /// </summary>
    public void FirePendingProjectiles()
    {
        if (m_PendingProjectileList.Count <= 0)
        {
            return;
        }

        List<PendingProjectile> firedList = new List<PendingProjectile>(m_PendingProjectileList.Count);
        for (int i = 0; i < m_PendingProjectileList.Count; i++)
        {
            PendingProjectile pendingProjectile = m_PendingProjectileList[i];
            if (pendingProjectile.m_DelayFire && Time.time < m_LastAttackTime + pendingProjectile.m_DelayTime)
            {
                continue;
            }

            int weaponIndex = pendingProjectile.m_WeaponIndex;
            Vector3 targetPos = pendingProjectile.m_TargetPos;
            int flags = pendingProjectile.m_Flags;
            // The lowest flag bit marks a predicted shot; the other bits are tested against the
            // named PROJECTILE_ masks.
            bool predictedShot = (flags & 0x1) != 0;            
            bool noimpact = (flags & PROJECTILE_TRACER_NO_IMPACT) != 0;            
            bool specialAttack = (flags & PROJECTILE_SPECIAL_ATTACK) != 0;            
            bool shouldFireEffect = (flags & PROJECTILE_MUZZLE_FLASH) != 0;            
            bool shouldSendAttackRpc = (flags & PROJECTILE_SEND_ATTACK_RPC) != 0;            
            bool shouldUseTargetPos = (flags & PROJECTILE_TARGETPOS_VALID) != 0;            

            Vector3 muzzlePos;
            Vector3 originPos;
            Vector3 direction;
            // For the vehicle weapon, point B is the muzzle and point A the origin of the shot.
            if (m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
            {
                muzzlePos = m_GroundVehicleInterface.WeaponTargetB(weaponIndex);
                originPos = m_GroundVehicleInterface.WeaponTargetA(weaponIndex);
                direction = muzzlePos - originPos;
                if (pendingProjectile.m_DelayFire)
                {
                    // A delayed vehicle shot gets a direction of twice the A-to-B vector plus a
                    // random offset no longer than 0.15.
                    direction += direction + Random.insideUnitSphere * 0.15f;
                }
            }
            else
            {
                muzzlePos = m_Weapons[weaponIndex].WeaponTargetB();
                originPos = m_Weapons[weaponIndex].WeaponTargetA();
                // Hand-held weapons fire along the barrel for parabolic shots, when the target
                // position is not flagged as valid, and for delayed special shots with a nonzero
                // special delay. Otherwise they aim from point A at the target.
                if (IsParabolic(specialAttack) || !shouldUseTargetPos || (specialAttack && pendingProjectile.m_DelayFire && m_CurrentWeaponData.m_SpecialProjectileDelayTime != 0f))
                {
                    direction = muzzlePos - originPos;
                }
                else
                {
                    direction = targetPos - originPos;
                }
            }

            // When FireProjectile returns true, the Attack and AttackSpecial calls below are
            // skipped. The effects and stage changes still run.
            bool raycastHit = FireProjectile(weaponIndex, originPos, direction, predictedShot, specialAttack, noimpact);
            if (IsSniperRifle())
            {
                // The recoil passed for sniper rifles is -15 and 10, with 5 taken off the second
                // value for a special attack.
                m_PlayerInterface.GetThirdPersonCamera().SetRecoil(-15f, 10f - (specialAttack ? 5 : 0));
            }

            if (shouldFireEffect)
            {
                MuzzleFlash(muzzlePos, Vector3Extensions.AlignToDir(direction), weaponIndex, specialAttack);
                // Counts muzzle flashes per weapon index alongside the effect.
                m_MuzzleFrameCount[weaponIndex]++;
                BodyVFX(weaponIndex, specialAttack);
            }
            if (shouldSendAttackRpc)
            {
                if (specialAttack)
                {
                    if (m_NetClient && !raycastHit)
                    {
                        m_NetClient.AttackSpecial(originPos, direction.normalized);
                    }

                    // Weapons are disabled for the special attack's duration whatever the raycast
                    // result was.
                    DisableWeaponsForSpecialAttackDuration();
                }
                else
                {
                    if (m_NetClient && !raycastHit)
                    {
                        m_NetClient.Attack(originPos, direction.normalized, m_PlayerTargeting.CriticalChance(), false);
                    }

                    // Only an attack waiting in Attack_PendingFire moves to Attack_Fired, and
                    // CanAttack is turned off with it.
                    if (m_AttackActioned == AttackStage.Attack_PendingFire)
                    {
                        m_AttackActioned = AttackStage.Attack_Fired;
                        CanAttack = false;
                    }
                }
            }

            // Only delayed entries move m_LastAttackTime; this reset is what spaces out the
            // delayed entries after them.
            if (pendingProjectile.m_DelayFire)
            {
                m_LastAttackTime = Time.time;
            }

            firedList.Add(pendingProjectile);
        }

        // Removing after the loop leaves the list untouched while it is being read, and anything
        // not yet due stays queued.
        for (int j = firedList.Count - 1; j >= 0; j--)
        {
            m_PendingProjectileList.Remove(firedList[j]);
        }
    }
}
