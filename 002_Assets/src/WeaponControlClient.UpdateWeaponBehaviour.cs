/*
 * Runs the client-side weapon state machine once per call and picks its behaviour from the current
 * weapon data's fire type: ammo, overheat or charge. Each branch reads the player's fire input and
 * compares stored timestamps (m_LastAttackTime, m_StartAttackTime, m_LastTracerTime) against one
 * Time.time sample to move its state between idle, firing or charging, reloading and cooling.
 * Along the way it sets the shared attack flags CanAttack, m_AttackActioned, m_WeaponReadyTimer
 * and m_ReleasedFireDuringReload, and it updates m_CurrentOverheatChargeFactor. It also starts and
 * stops the per-slot visual effects, queues tracer projectiles, and for dual-wield melee sends the
 * attack through the network client straight away.
 */
using System;
using Logging;
using UnityEngine;

public partial class WeaponControlClient : WeaponControl
{
	/// <summary>
	/// Takes no arguments and returns nothing; all results are writes to the weapon's state fields,
	/// VFX arrays and pending projectile queue, and most timing checks use strict "&lt;" against
	/// the sampled time.
	/// </summary>
	private void UpdateWeaponBehaviour()
	{
		// While a restored weapon state is awaited, no state moves, no timer is compared and no
		// effect is started or stopped.
		if (this.m_WaitingForRestoreWeaponState)
		{
			return;
		}
		// Time is sampled once so every comparison and every stored timestamp in this pass uses
		// the same value.
		float num = Time.time;
		// With no current weapon data, nothing below runs.
		if (this.m_CurrentWeaponData)
		{
			if (this.m_CurrentWeaponData.m_FireType == WeaponData.FireType.Ammo)
			{
				// The ammo branch needs m_CombatEffect because the reload time is multiplied by
				// its rate modifier without a further check, unlike the overheat and charge
				// branches, which test it at each use.
				if (this.m_CombatEffect != null)
				{
					WeaponControlClient.AmmoState currentAmmoState;
					// Idle falls to the final else, Firing to the middle else, and Reloading is
					// handled in the first nested block.
					if ((currentAmmoState = this.CurrentAmmoState) != WeaponControlClient.AmmoState.Idle)
					{
						if (currentAmmoState != WeaponControlClient.AmmoState.Firing)
						{
							if (currentAmmoState == WeaponControlClient.AmmoState.Reloading)
							{
								// Letting go of fire at any point during the reload latches
								// m_ReleasedFireDuringReload, which the reload-complete check
								// reads.
								if (!this.m_PlayerControl.IsHoldingFire())
								{
									this.m_ReleasedFireDuringReload = true;
								}
								// Effective reload time, for example a ReloadTime of 2 s with a
								// rate modifier of 0.5 gives 1 s.
								float num2 = this.m_CurrentWeaponData.m_ReloadTime * this.m_CombatEffect.CurrentRateModifier;
								bool flag = false;
								if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
								{
									flag = true;
								}
								// A sniper rifle may attack only once its scope is ready.
								bool flag2 = this.IsSniperRifle() && !this.m_SniperScopeReady;
								// A reload can be interrupted by a fresh attack once the fire-rate
								// delay since m_LastAttackTime has passed and fire is held or
								// pressed, for example FireRate 0.3 and last attack at 4.0 allows
								// it from 4.31.
								if (this.CanAttack && !flag2 && !flag && this.m_LastAttackTime + this.m_CurrentWeaponData.m_FireRate < num && (this.m_PlayerControl.IsHoldingFire() || this.m_PlayerControl.HasPressedFire()) && !this.m_IsSpawning)
								{
									this.m_WeaponReadyTimer = this.m_CurrentWeaponData.m_AimHoldTime;
									if (!this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
									{
										// Any weapon switches to Firing with Attack_Requested
										// here, but only dual-wield melee resolves the attack
										// inside this method.
										this.CurrentAmmoState = WeaponControlClient.AmmoState.Firing;
										this.m_AttackActioned = WeaponControlClient.AttackStage.Attack_Requested;
										// Dual-wield melee completes its attack on the client at
										// once: it plays the animations, sends the attack with
										// zero vectors and the targeting crit chance, restarts the
										// melee and impact effects, then marks the attack fired.
										if (this.IsDualWieldMeleeWeapon())
										{
											this.PlayDualWieldMeleeAttackAnim();
											this.PlayWeaponFireAnims();
											if (this.m_NetClient)
											{
												this.m_NetClient.Attack(Vector3.zero, Vector3.zero, this.m_PlayerTargeting.CriticalChance(), false);
											}
											// Earlier melee effects are stopped first so a new
											// swing does not stack on the old ones.
											this.StopVFX(ref this.m_VfxMelee, true);
											this.StopVFXList(ref this.m_VfxMeleeAdditional, true);
											GameObject gameObject = this.MeleeAttackVFXPrefab(WeaponControl.MeleeAttackType.Light, false);
											if (gameObject != null)
											{
												// Slot 1 always receives the melee effect; slot 0
												// receives it only with dual weapons.
												this.m_VfxMelee[1] = VisualEffect.Play(gameObject, this.m_Weapons[1].m_GameObject, null, 0u, 1f, null);
												this.AddAdditionalMeleeVFX(WeaponControl.MeleeAttackType.Light, 1, false);
												this.BodyVFX(1, false);
												if (this.m_DualWeapons)
												{
													this.m_VfxMelee[0] = VisualEffect.Play(gameObject, this.m_Weapons[0].m_GameObject, null, 0u, 1f, null);
													this.AddAdditionalMeleeVFX(WeaponControl.MeleeAttackType.Light, 0, false);
													this.BodyVFX(0, false);
												}
											}
											GameObject original;
											GameObject gameObject2 = this.ImpactVFXPrefab(out original, false);
											GameObject[] weaponVFXAdditions = this.m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, this.m_CurrentWeaponIndex, false);
											GameObject[] weaponVFXAdditions2 = this.m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, this.m_CurrentWeaponIndex, false);
											// Impact effects need a base prefab or module
											// additions plus a target handler on the current
											// target; the decal additions are passed along but do
											// not decide whether this runs.
											if ((gameObject2 != null || weaponVFXAdditions != null) && this.m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null)
											{
												this.DoImpactVFX(gameObject2, weaponVFXAdditions, original, weaponVFXAdditions2, this.m_PlayerTargeting.m_CurrentTarget.Object(), this.m_PlayerTargeting.m_CurrentTarget.TargetHandler().TargetPoint(), true);
											}
											// Clearing CanAttack after Attack_Fired makes the
											// Firing state wait out the fire-rate delay before the
											// next attack.
											this.m_AttackActioned = WeaponControlClient.AttackStage.Attack_Fired;
											this.CanAttack = false;
										}
									}
								}
								// If no attack moved the weapon to Firing this frame, the reload
								// keeps running.
								if (this.CurrentAmmoState != WeaponControlClient.AmmoState.Firing)
								{
									// m_LastAttackTime holds the reload start here, for example a
									// start at 10.0 with an effective reload of 1.0 finishes on
									// the first frame after 11.0.
									if (this.m_LastAttackTime + num2 < num)
									{
										// Refills the clip to the weapon's clip size; when the
										// clip reads full, or fire was released and then pressed
										// again, the weapon returns to Idle ready to attack,
										// otherwise the reload timer restarts from now.
										this.AmmoInClip = this.m_CurrentWeaponData.m_ClipSize;
										if (this.AmmoInClip == this.m_CurrentWeaponData.m_ClipSize || (this.m_ReleasedFireDuringReload && (this.m_PlayerControl.IsHoldingFire() || this.m_PlayerControl.HasPressedFire())))
										{
											this.CurrentAmmoState = WeaponControlClient.AmmoState.Idle;
											this.CanAttack = true;
										}
										else
										{
											this.m_LastAttackTime = Time.time;
										}
									}
									else if (this.m_LastAttackTime + this.m_CurrentWeaponData.m_FireRate < num && this.AmmoInClip > 0 && (this.m_PlayerControl.IsHoldingFire() || this.m_PlayerControl.HasPressedFire()) && !this.m_IsSpawning)
									{
										// Before the reload finishes, rounds left in the clip plus
										// held or pressed fire after the fire-rate delay resume
										// firing at once.
										this.CurrentAmmoState = WeaponControlClient.AmmoState.Firing;
										this.CanAttack = true;
									}
								}
							}
						}
						else
						{
							// In Firing with CanAttack false, an empty clip starts a reload timed
							// from now with the release latch cleared; otherwise attacks are
							// allowed again once FireRate has passed since the last attack.
							if (!this.CanAttack)
							{
								if (this.AmmoInClip == 0)
								{
									this.m_LastAttackTime = num;
									this.CurrentAmmoState = WeaponControlClient.AmmoState.Reloading;
									this.m_ReleasedFireDuringReload = false;
								}
								else if (this.m_LastAttackTime + this.m_CurrentWeaponData.m_FireRate < num)
								{
									this.CanAttack = true;
								}
							}
							else if (this.AmmoInClip == 0)
							{
								// An empty clip forces a reload even when an attack is allowed.
								this.m_LastAttackTime = num;
								this.CurrentAmmoState = WeaponControlClient.AmmoState.Reloading;
								this.m_ReleasedFireDuringReload = false;
							}
							// A new attack is requested only while m_AttackActioned is
							// Attack_None, so at most one request is outstanding at a time.
							if (this.AmmoInClip != 0)
							{
								bool flag3 = false;
								if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
								{
									flag3 = true;
								}
								bool flag4 = this.IsSniperRifle() && !this.m_SniperScopeReady;
								if (this.CanAttack && !flag4 && !flag3 && this.m_AttackActioned == WeaponControlClient.AttackStage.Attack_None)
								{
									// Continued firing needs fire to be held; a single press alone
									// does not keep the weapon firing.
									if (this.m_PlayerControl.IsHoldingFire() && !this.m_IsSpawning)
									{
										this.m_WeaponReadyTimer = this.m_CurrentWeaponData.m_AimHoldTime;
										if (!this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
										{
											this.m_AttackActioned = WeaponControlClient.AttackStage.Attack_Requested;
											if (this.IsDualWieldMeleeWeapon())
											{
												this.PlayDualWieldMeleeAttackAnim();
												this.PlayWeaponFireAnims();
												if (this.m_NetClient)
												{
													this.m_NetClient.Attack(Vector3.zero, Vector3.zero, this.m_PlayerTargeting.CriticalChance(), false);
												}
												this.StopVFX(ref this.m_VfxMelee, true);
												this.StopVFXList(ref this.m_VfxMeleeAdditional, true);
												GameObject gameObject3 = this.MeleeAttackVFXPrefab(WeaponControl.MeleeAttackType.Light, false);
												if (gameObject3 != null)
												{
													this.m_VfxMelee[1] = VisualEffect.Play(gameObject3, this.m_Weapons[1].m_GameObject, null, 0u, 1f, null);
													this.AddAdditionalMeleeVFX(WeaponControl.MeleeAttackType.Light, 1, false);
													this.BodyVFX(1, false);
													if (this.m_DualWeapons)
													{
														this.m_VfxMelee[0] = VisualEffect.Play(gameObject3, this.m_Weapons[0].m_GameObject, null, 0u, 1f, null);
														this.AddAdditionalMeleeVFX(WeaponControl.MeleeAttackType.Light, 0, false);
														this.BodyVFX(0, false);
													}
												}
												GameObject original2;
												GameObject gameObject4 = this.ImpactVFXPrefab(out original2, false);
												GameObject[] weaponVFXAdditions3 = this.m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, this.m_CurrentWeaponIndex, false);
												GameObject[] weaponVFXAdditions4 = this.m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, this.m_CurrentWeaponIndex, false);
												if ((gameObject4 != null || weaponVFXAdditions3 != null) && this.m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null)
												{
													this.DoImpactVFX(gameObject4, weaponVFXAdditions3, original2, weaponVFXAdditions4, this.m_PlayerTargeting.m_CurrentTarget.Object(), this.m_PlayerTargeting.m_CurrentTarget.TargetHandler().TargetPoint(), true);
												}
												this.m_AttackActioned = WeaponControlClient.AttackStage.Attack_Fired;
												this.CanAttack = false;
											}
										}
									}
									else
									{
										// Releasing fire, or spawning, while an attack is allowed
										// moves to Reloading even with rounds left, timed from
										// now, and latches the release so a later press can end
										// the reload.
										this.m_LastAttackTime = num;
										this.CurrentAmmoState = WeaponControlClient.AmmoState.Reloading;
										if (!this.m_PlayerControl.IsHoldingFire())
										{
											this.m_ReleasedFireDuringReload = true;
										}
									}
								}
							}
						}
					}
					else
					{
						// Idle with CanAttack true stays as it is; otherwise the state goes to
						// Reloading on an empty clip, or else to Firing.
						if (!this.CanAttack)
						{
							if (this.AmmoInClip == 0)
							{
								this.CurrentAmmoState = WeaponControlClient.AmmoState.Reloading;
								this.m_ReleasedFireDuringReload = false;
							}
							else
							{
								this.CurrentAmmoState = WeaponControlClient.AmmoState.Firing;
							}
						}
					}
				}
			}
			else if (this.m_CurrentWeaponData.m_FireType == WeaponData.FireType.Overheat)
			{
				// Overheat states run Idle, then Firing while fire is held, then Reloading on
				// release or full heat, then Cooling after the reload delay, and back to Idle once
				// the heat reaches zero.
				WeaponControlClient.OverheatState currentOverheatState;
				if ((currentOverheatState = this.CurrentOverheatState) != WeaponControlClient.OverheatState.Idle)
				{
					if (currentOverheatState != WeaponControlClient.OverheatState.Firing)
					{
						if (currentOverheatState == WeaponControlClient.OverheatState.Reloading)
						{
							bool flag5 = false;
							if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
							{
								flag5 = true;
							}
							// The release latch is set only when the weapon is not spawning and
							// not disabled.
							if (!this.m_PlayerControl.IsHoldingFire() && !this.m_IsSpawning && !flag5)
							{
								this.m_ReleasedFireDuringReload = true;
							}
							// Reload time is scaled by the rate modifier only when a combat effect
							// exists.
							float num3 = this.m_CurrentWeaponData.m_ReloadTime;
							if (this.m_CombatEffect)
							{
								num3 *= this.m_CombatEffect.CurrentRateModifier;
							}
							// Charge effects are stopped on every reload frame; cooling effects
							// are attached only when neither slot has one active, so they are not
							// re-created each frame.
							this.StopVFX(ref this.m_VfxOverheatCharge, true);
							this.StopVFXList(ref this.m_VfxOverheatChargeAdditional, true);
							if (!this.IsVFXActive(ref this.m_VfxCooling, 0) && !this.IsVFXActive(ref this.m_VfxCooling, 1))
							{
								GameObject gameObject5 = this.CoolingPrefab(false);
								if (gameObject5 != null)
								{
									if (this.m_DualWeapons)
									{
										for (int i = 0; i < 2; i++)
										{
											this.AttachVFX(i, gameObject5, ref this.m_VfxCooling, false);
											this.AddAdditionalCoolingVFX(i, false);
										}
									}
									else
									{
										this.AttachVFX(0, gameObject5, ref this.m_VfxCooling, false);
										this.AddAdditionalCoolingVFX(0, false);
									}
								}
							}
							// Once the reload delay passes, cooling starts from the current heat:
							// the start time and the starting factor are recorded for the linear
							// decay.
							if (this.m_LastAttackTime + num3 < num)
							{
								this.m_StartAttackTime = num;
								this.m_StartingOverheatChargeFactor = this.m_CurrentOverheatChargeFactor;
								this.CurrentOverheatState = WeaponControlClient.OverheatState.Cooling;
							}
						}
						else if (currentOverheatState == WeaponControlClient.OverheatState.Cooling)
						{
							bool flag13 = false;
							if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
							{
								flag13 = true;
							}
							// Both cool time and fire rate are scaled by the rate modifier when a
							// combat effect is present.
							float num10 = this.m_CurrentWeaponData.m_CoolTime;
							float num11 = this.m_CurrentWeaponData.m_FireRate;
							if (this.m_CombatEffect)
							{
								num10 *= this.m_CombatEffect.CurrentRateModifier;
								num11 *= this.m_CombatEffect.CurrentRateModifier;
							}
							if (!this.m_PlayerControl.IsHoldingFire() && !this.m_IsSpawning && !flag13)
							{
								this.m_ReleasedFireDuringReload = true;
							}
							// Attacks become possible again during cooling once the scaled fire
							// rate has passed since cooling began and fire is not held or has been
							// released, but the state itself stays Cooling until the heat reaches
							// zero.
							if (this.m_StartAttackTime + num11 < num && (!this.m_PlayerControl.IsHoldingFire() || this.m_ReleasedFireDuringReload) && !this.m_IsSpawning && !flag13)
							{
								this.CanAttack = true;
							}
							// Heat decays linearly from its starting value, for example start 0.8
							// and cool time 2 s gives 0.3 after 1 s and 0 after 1.6 s; the clamp
							// keeps it in 0..1.
							this.m_CurrentOverheatChargeFactor = this.m_StartingOverheatChargeFactor - 1f / num10 * (num - this.m_StartAttackTime);
							this.m_CurrentOverheatChargeFactor = Mathf.Clamp01(this.m_CurrentOverheatChargeFactor);
							// When fully cool, the timers reset, the state returns to Idle with
							// attacks allowed, and the cooling effects stop.
							if (this.m_CurrentOverheatChargeFactor <= 0f)
							{
								this.m_StartAttackTime = 0f;
								this.m_StartingOverheatChargeFactor = 0f;
								this.CurrentOverheatState = WeaponControlClient.OverheatState.Idle;
								this.CanAttack = true;
								this.StopVFX(ref this.m_VfxCooling, true);
								this.StopVFXList(ref this.m_VfxCoolingAdditional, true);
							}
						}
					}
					else
					{
						bool flag6 = false;
						if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
						{
							flag6 = true;
						}
						// Firing ends on release, spawning, full heat, an unset start time or a
						// disabled weapon, and m_LastAttackTime then marks the start of the
						// reload.
						if (!this.m_PlayerControl.IsHoldingFire() || this.m_IsSpawning || this.m_CurrentOverheatChargeFactor >= 1f || this.m_StartAttackTime <= 0f || flag6)
						{
							this.CurrentOverheatState = WeaponControlClient.OverheatState.Reloading;
							this.m_ReleasedFireDuringReload = false;
							this.m_LastAttackTime = num;
						}
						else
						{
							// The charge prefab may be null; it is only passed to the conditional
							// attach calls below.
							GameObject gameObject6 = this.OverheatChargePrefab(false);
							this.m_WeaponReadyTimer = this.m_CurrentWeaponData.m_AimHoldTime;
							// CanAttack is re-armed, and a new attack requested, at most once per
							// FireRate interval; beam weapons also show impact effects on the
							// current target at that moment.
							if (!this.CanAttack && this.m_LastAttackTime + this.m_CurrentWeaponData.m_FireRate <= num)
							{
								this.CanAttack = true;
								bool flag7 = true;
								if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
								{
									flag7 = false;
								}
								if (flag7)
								{
									this.m_AttackActioned = WeaponControlClient.AttackStage.Attack_Requested;
									if (this.m_CurrentWeaponData.m_WeaponType == WeaponType.Beam)
									{
										GameObject original3;
										GameObject gameObject7 = this.ImpactVFXPrefab(out original3, false);
										GameObject[] weaponVFXAdditions5 = this.m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, this.m_CurrentWeaponIndex, false);
										GameObject[] weaponVFXAdditions6 = this.m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, this.m_CurrentWeaponIndex, false);
										if ((gameObject7 != null || weaponVFXAdditions5 != null) && this.m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null)
										{
											this.DoImpactVFX(gameObject7, weaponVFXAdditions5, original3, weaponVFXAdditions6, this.m_PlayerTargeting.m_CurrentTarget.Object(), this.m_PlayerTargeting.m_CurrentTarget.TargetHandler().TargetPoint(), false);
										}
									}
								}
							}
							// Cone weapons emit a tracer every FireRate times
							// TracerFireRateFraction seconds, for example 0.1 times 0.5 gives
							// every 0.05 s; other targeting types never set flag12, so no
							// projectiles are queued here for them.
							bool flag12 = false;
							int num4 = 1;
							if (this.m_CurrentWeaponData.m_TargetingData.m_Type == TargetingData.TargetingType.Cone && this.m_LastTracerTime + this.m_CurrentWeaponData.m_FireRate * this.m_CurrentWeaponData.m_TracerFireRateFraction <= num)
							{
								// The counter toggles between 0 and 1, so every second tracer has
								// PROJECTILE_TRACER_NO_IMPACT OR'd into the flags value num4.
								this.m_LastTracerNoImpact++;
								this.m_LastTracerNoImpact &= 1;
								if (this.m_LastTracerNoImpact != 0)
								{
									num4 |= PROJECTILE_TRACER_NO_IMPACT;
								}
								this.m_LastTracerTime = num;
								flag12 = true;
							}
							// The slot for the charge effect defaults to the last dual weapon
							// fired when no alternating tracer picks one this frame.
							int num5 = this.m_LastDualWeaponFired;
							// Vehicle weapons aim at the acquired target's world position, or else
							// at the default target position.
							if (this.m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
							{
								Vector3 position = (!this.m_PlayerTargeting.HasAcquiredTarget()) ? this.m_DefaultTargetPosition : this.m_PlayerTargeting.m_CurrentTarget.WorldPosition;
								// In alternating mode, m_LastDualTracerFired flips between 0 and 1
								// on each tracer, so the two guns take turns.
								if (this.m_DualWeapons && this.m_CurrentWeaponData.m_PrimaryModuleData[this.m_CurrentModuleIndex].m_DualWeaponFireMode == ModuleData.DualWeaponFireMode.Alternating)
								{
									if (flag12)
									{
										this.m_LastDualTracerFired++;
										this.m_LastDualTracerFired &= 1;
										num5 = this.m_LastDualTracerFired;
										this.AddPendingProjectile(num5, position, num4, this.m_CurrentWeaponData.m_ProjectilesToFire, 0f);
									}
									this.AttachVFXConditional(num5, gameObject6, ref this.m_VfxOverheatCharge, false);
									this.AddAdditionalOverheatChargeVFX(num5, false);
								}
								else
								{
									// In any other vehicle case, every weapon the vehicle
									// interface reports gets the same projectile and charge
									// effect.
									for (int j = 0; j < this.m_GroundVehicleInterface.WeaponCount(); j++)
									{
										if (flag12)
										{
											this.AddPendingProjectile(j, position, num4, this.m_CurrentWeaponData.m_ProjectilesToFire, 0f);
										}
										this.AttachVFXConditional(j, gameObject6, ref this.m_VfxOverheatCharge, false);
										this.AddAdditionalOverheatChargeVFX(j, false);
									}
								}
							}
							else
							{
								Vector3 position2 = (!this.m_PlayerTargeting.HasAcquiredTarget()) ? this.m_DefaultTargetPosition : this.m_PlayerTargeting.m_CurrentTarget.WorldPosition;
								if (this.m_DualWeapons)
								{
									// Hand-held dual weapons pick their slots from the current
									// module's dual fire mode.
									switch (this.m_CurrentWeaponData.m_PrimaryModuleData[this.m_CurrentModuleIndex].m_DualWeaponFireMode)
									{
									case ModuleData.DualWeaponFireMode.Alternating:
										if (flag12)
										{
											this.m_LastDualTracerFired++;
											this.m_LastDualTracerFired &= 1;
											num5 = this.m_LastDualTracerFired;
											this.AddPendingProjectile(num5, position2, num4, this.m_CurrentWeaponData.m_ProjectilesToFire, 0f);
										}
										this.AttachVFXConditional(num5, gameObject6, ref this.m_VfxOverheatCharge, false);
										this.AddAdditionalOverheatChargeVFX(num5, false);
										break;
									case ModuleData.DualWeaponFireMode.Simultaneous:
										if (flag12)
										{
											// Simultaneous mode queues identical projectiles from
											// both slots 0 and 1 in the same frame.
											this.AddPendingProjectile(0, position2, num4, this.m_CurrentWeaponData.m_ProjectilesToFire, 0f);
											this.AddPendingProjectile(1, position2, num4, this.m_CurrentWeaponData.m_ProjectilesToFire, 0f);
										}
										this.AttachVFXConditional(0, gameObject6, ref this.m_VfxOverheatCharge, false);
										this.AttachVFXConditional(1, gameObject6, ref this.m_VfxOverheatCharge, false);
										this.AddAdditionalOverheatChargeVFX(0, false);
										this.AddAdditionalOverheatChargeVFX(1, false);
										break;
									default:
										// An unknown fire mode only logs an error, so no
										// projectile or effect is added this frame.
										Logging.Logger.Error<GameLog>(GameLog.PLAYER, "WeaponControl UpdateWeaponBehaviour m_DualWeaponFireMode is unknown type.");
										break;
									}
								}
								else
								{
									if (flag12)
									{
										// A single hand-held weapon uses slot 1, the same slot
										// that receives single-weapon melee effects.
										this.AddPendingProjectile(1, position2, num4, this.m_CurrentWeaponData.m_ProjectilesToFire, 0f);
									}
									this.AttachVFXConditional(1, gameObject6, ref this.m_VfxOverheatCharge, false);
									this.AddAdditionalOverheatChargeVFX(1, false);
								}
							}
							if (this.m_StartAttackTime != 0f)
							{
								// Heat rises linearly from the starting factor and is not scaled
								// by the rate modifier, for example start 0.3 and
								// OverheatOrChargeTime 4 s gives 0.8 after 2 s; reaching 1 forces
								// a reload on the next frame.
								this.m_CurrentOverheatChargeFactor = this.m_StartingOverheatChargeFactor + 1f / this.m_CurrentWeaponData.m_OverheatOrChargeTime * (num - this.m_StartAttackTime);
								this.m_CurrentOverheatChargeFactor = Mathf.Clamp01(this.m_CurrentOverheatChargeFactor);
							}
							// Any cooling effect still playing is cancelled while firing.
							this.StopVFX(ref this.m_VfxCooling, true);
							this.StopVFXList(ref this.m_VfxCoolingAdditional, true);
						}
					}
				}
				else
				{
					bool flag8 = false;
					if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
					{
						flag8 = true;
					}
					// From Idle, held fire starts firing and records the heat start time; saw
					// weapons also play the start animation for the current attack index and store
					// that index as the last dual weapon fired.
					if (this.m_PlayerControl.IsHoldingFire() && !this.m_IsSpawning && !flag8)
					{
						this.CurrentOverheatState = WeaponControlClient.OverheatState.Firing;
						this.m_StartAttackTime = num;
						if (this.m_CurrentWeaponData.m_WeaponType == WeaponType.Saw)
						{
							this.m_LastDualWeaponFired = this.m_CurrentAttackIndex;
							this.ForcePlayAnim(this.m_CurrentWeaponData.m_SawAnims[this.m_CurrentAttackIndex].m_Start.m_AnimName, -1f);
							this.PlayWeaponFireAnims();
						}
					}
				}
			}
			else if (this.m_CurrentWeaponData.m_FireType == WeaponData.FireType.Charge)
			{
				// Charge states run Idle, then Charging while fire is held, with the attack
				// released on letting go, then Reloading back to Idle.
				WeaponControlClient.ChargeState currentChargeState;
				if ((currentChargeState = this.CurrentChargeState) != WeaponControlClient.ChargeState.Idle)
				{
					if (currentChargeState != WeaponControlClient.ChargeState.Charging)
					{
						if (currentChargeState == WeaponControlClient.ChargeState.Reloading)
						{
							float num6 = this.m_CurrentWeaponData.m_ReloadTime;
							if (this.m_CombatEffect)
							{
								num6 *= this.m_CombatEffect.CurrentRateModifier;
							}
							// Reloading ends only on time; input does not shorten it.
							if (this.m_LastAttackTime + num6 < num)
							{
								this.CurrentChargeState = WeaponControlClient.ChargeState.Idle;
							}
						}
					}
					else
					{
						bool flag9 = false;
						if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
						{
							flag9 = true;
						}
						// The charge builds while fire is held, the weapon is enabled and not
						// spawning, and the factor is below 1; once it reaches 1 the else branch
						// below handles each later frame.
						if (!flag9 && this.m_PlayerControl.IsHoldingFire() && !this.m_IsSpawning && this.m_CurrentOverheatChargeFactor < 1f)
						{
							// The aim hold is extended by the charge hold time while charging.
							this.m_WeaponReadyTimer = this.m_CurrentWeaponData.m_AimHoldTime + this.m_CurrentWeaponData.m_ChargeHoldTime;
							float num7 = this.m_CurrentWeaponData.m_OverheatOrChargeTime;
							if (this.m_CombatEffect)
							{
								num7 *= this.m_CombatEffect.CurrentRateModifier;
							}
							float currentOverheatChargeFactor = this.m_CurrentOverheatChargeFactor;
							// The factor is recomputed from the charge start each frame rather
							// than added to, for example a scaled charge time of 1.5 s gives 0.5
							// after 0.75 s.
							this.m_CurrentOverheatChargeFactor = 1f / num7 * (num - this.m_StartAttackTime);
							this.m_CurrentOverheatChargeFactor = Mathf.Clamp01(this.m_CurrentOverheatChargeFactor);
							// Weapons that need a full charge allow the attack from 0.95; others
							// allow it as soon as any charge exists.
							if (this.m_CurrentOverheatChargeFactor > 0f)
							{
								if (this.m_CurrentWeaponData.m_FullChargeToFire)
								{
									if (this.m_CurrentOverheatChargeFactor >= 0.95f)
									{
										this.CanAttack = true;
									}
								}
								else
								{
									this.CanAttack = true;
								}
								// The fully charged effect plays once, on the frame the factor
								// first reaches 1, and only if no slot already shows it.
								if (this.m_CurrentOverheatChargeFactor >= 1f && currentOverheatChargeFactor < 1f && !this.IsVFXActive(ref this.m_VfxFullyCharged, 0) && !this.IsVFXActive(ref this.m_VfxFullyCharged, 1))
								{
									GameObject gameObject8 = this.FullyChargedPrefab(false);
									if (gameObject8 != null)
									{
										if (this.m_DualWeapons)
										{
											// In alternating mode the effect goes to the next slot
											// by flipping m_LastDualWeaponFired; otherwise both
											// slots get it.
											if (this.m_CurrentWeaponData.m_PrimaryModuleData[this.m_CurrentModuleIndex].m_DualWeaponFireMode == ModuleData.DualWeaponFireMode.Alternating)
											{
												this.m_LastDualWeaponFired++;
												this.m_LastDualWeaponFired &= 1;
												this.AttachVFX(this.m_LastDualWeaponFired, gameObject8, ref this.m_VfxFullyCharged, false);
												this.AddAdditionalFullyChargedVFX(this.m_LastDualWeaponFired, false);
											}
											else
											{
												for (int k = 0; k < 2; k++)
												{
													this.AttachVFX(k, gameObject8, ref this.m_VfxFullyCharged, false);
													this.AddAdditionalFullyChargedVFX(k, false);
												}
											}
										}
										else
										{
											this.AttachVFX(0, gameObject8, ref this.m_VfxFullyCharged, false);
											this.AddAdditionalFullyChargedVFX(0, false);
										}
									}
								}
							}
							// The charge effect is attached when no slot has one, and its playback
							// speed is set to 1/num7, for example 0.5 for a 2 s charge.
							if (!this.IsVFXActive(ref this.m_VfxOverheatCharge, 0) && !this.IsVFXActive(ref this.m_VfxOverheatCharge, 1))
							{
								GameObject gameObject9 = this.OverheatChargePrefab(false);
								if (gameObject9 != null)
								{
									if (this.m_DualWeapons)
									{
										if (this.m_CurrentWeaponData.m_PrimaryModuleData[this.m_CurrentModuleIndex].m_DualWeaponFireMode == ModuleData.DualWeaponFireMode.Alternating)
										{
											this.m_LastDualWeaponFired++;
											this.m_LastDualWeaponFired &= 1;
											this.AttachVFX(this.m_LastDualWeaponFired, gameObject9, ref this.m_VfxOverheatCharge, false);
											this.AddAdditionalOverheatChargeVFX(this.m_LastDualWeaponFired, false);
										}
										else
										{
											for (int l = 0; l < 2; l++)
											{
												this.AttachVFX(l, gameObject9, ref this.m_VfxOverheatCharge, false);
												this.AddAdditionalOverheatChargeVFX(l, false);
											}
										}
									}
									else
									{
										this.AttachVFX(0, gameObject9, ref this.m_VfxOverheatCharge, false);
										this.AddAdditionalOverheatChargeVFX(0, false);
									}
									// Both slots and their additional effect lists receive the new
									// speed.
									for (int m = 0; m < 2; m++)
									{
										if (this.IsVFXActive(ref this.m_VfxOverheatCharge, m))
										{
											this.m_VfxOverheatCharge[m].SetPlaybackSpeed(1f / num7);
										}
										for (int n = 0; n < this.m_VfxOverheatChargeAdditional[m].Count; n++)
										{
											if (this.IsVFXActive(ref this.m_VfxOverheatChargeAdditional, m, n))
											{
												this.m_VfxOverheatChargeAdditional[m][n].SetPlaybackSpeed(1f / num7);
											}
										}
									}
								}
							}
							else
							{
								// The speed is set again on every charging frame, so a change in
								// the rate modifier reaches the running effects.
								for (int num8 = 0; num8 < 2; num8++)
								{
									if (this.IsVFXActive(ref this.m_VfxOverheatCharge, num8))
									{
										this.m_VfxOverheatCharge[num8].SetPlaybackSpeed(1f / num7);
									}
									for (int num9 = 0; num9 < this.m_VfxOverheatChargeAdditional[num8].Count; num9++)
									{
										if (this.IsVFXActive(ref this.m_VfxOverheatChargeAdditional, num8, num9))
										{
											this.m_VfxOverheatChargeAdditional[num8][num9].SetPlaybackSpeed(1f / num7);
										}
									}
								}
							}
						}
						else
						{
							// Holding at full charge does nothing; on release with a valid charge
							// the attack is requested and the charge effects stop, while the state
							// itself stays Charging.
							if (!flag9 && !this.m_PlayerControl.IsHoldingFire() && !this.m_IsSpawning && ((this.m_CurrentWeaponData.m_FullChargeToFire && this.m_CurrentOverheatChargeFactor >= 1f && this.CanAttack) || (!this.m_CurrentWeaponData.m_FullChargeToFire && this.CanAttack)))
							{
								this.m_WeaponReadyTimer = this.m_CurrentWeaponData.m_AimHoldTime;
								bool flag10 = true;
								if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
								{
									flag10 = false;
								}
								if (flag10)
								{
									this.m_AttackActioned = WeaponControlClient.AttackStage.Attack_Requested;
									this.StopVFX(ref this.m_VfxOverheatCharge, true);
									this.StopVFXList(ref this.m_VfxOverheatChargeAdditional, true);
									this.StopVFX(ref this.m_VfxFullyCharged, true);
									this.StopVFXList(ref this.m_VfxFullyChargedAdditional, true);
								}
							}
							else if (!flag9 && !this.m_PlayerControl.IsHoldingFire())
							{
								// A release that cannot fire either cancels to Idle with no
								// charge, for full-charge weapons, or allows the attack and sets a
								// tiny positive factor so the charge reads as started.
								if (this.m_CurrentWeaponData.m_FullChargeToFire)
								{
									this.StopVFX(ref this.m_VfxOverheatCharge, true);
									this.StopVFXList(ref this.m_VfxOverheatChargeAdditional, true);
									this.StopVFX(ref this.m_VfxFullyCharged, true);
									this.StopVFXList(ref this.m_VfxFullyChargedAdditional, true);
									this.CurrentChargeState = WeaponControlClient.ChargeState.Idle;
									this.m_CurrentOverheatChargeFactor = 0f;
								}
								else
								{
									this.m_WeaponReadyTimer = this.m_CurrentWeaponData.m_AimHoldTime;
									this.CanAttack = true;
									this.m_CurrentOverheatChargeFactor = 0.000001f;
								}
							}
							else if (flag9)
							{
								// Disabling the weapon mid-charge drops the charge and its effects
								// and moves to Reloading, which ends once m_LastAttackTime plus
								// the reload time has passed.
								this.StopVFX(ref this.m_VfxOverheatCharge, true);
								this.StopVFXList(ref this.m_VfxOverheatChargeAdditional, true);
								this.StopVFX(ref this.m_VfxFullyCharged, true);
								this.StopVFXList(ref this.m_VfxFullyChargedAdditional, true);
								this.CurrentChargeState = WeaponControlClient.ChargeState.Reloading;
								this.m_CurrentOverheatChargeFactor = 0f;
							}
						}
					}
				}
				else
				{
					bool flag11 = false;
					if (this.IsWeaponDisabled(this.CurrentWeaponType, this.CurrentWeaponTag))
					{
						flag11 = true;
					}
					// From Idle, held fire starts charging, plays the melee or ranged charge
					// animation when one is set, and for ranged weapons sets the aim blend to 1
					// and marks the weapon ready.
					if (this.m_PlayerControl.IsHoldingFire() && !this.m_IsSpawning && !flag11)
					{
						this.CurrentChargeState = WeaponControlClient.ChargeState.Charging;
						this.m_StartAttackTime = num;
						if (this.IsMeleeWeapon())
						{
							if (this.m_CurrentWeaponData.m_MeleeAnims != null)
							{
								this.ForcePlayAnim(this.m_CurrentWeaponData.m_MeleeAnims.m_Charge.m_AnimName, -1f);
							}
						}
						else
						{
							if (this.m_CurrentWeaponData.m_RangedWeaponAnims != null && this.m_CurrentWeaponData.m_RangedWeaponAnims.m_Charge != null)
							{
								this.ForcePlayAnim(this.m_CurrentWeaponData.m_RangedWeaponAnims.m_Charge.m_AnimName, -1f);
							}
							this.m_AimBlendMultiplier = 1f;
							this.m_WeaponReadyTimer = this.m_CurrentWeaponData.m_AimHoldTime;
							this.m_IsWeaponReady = true;
						}
						this.PlayWeaponAnims("Charge", -1f);
					}
				}
			}
		}
	}
}
