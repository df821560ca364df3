/*
 * Drives the client side of player attacks: melee charge and release, saw attack cycles, beam
 * effects, and projectile or tracer firing. Attacks share one handshake through m_AttackActioned.
 * ForceAttack moves it from Attack_None to Attack_Requested, and a handler then consumes the
 * request, plays effects, notifies the net client, sets the stage to Attack_Fired and clears
 * CanAttack. Clearing CanAttack runs setter bookkeeping: attack timestamps, ammo use, and overheat
 * or charge state changes. Both visual-effect arrays are indexed by weapon slot; slot 1 is always
 * driven and slot 0 only when m_DualWeapons is set.
 */
using System;
using Logging;
using UnityEngine;

public partial class WeaponControlClient : WeaponControl
{
	/// <summary>
	/// Runs for the melee charge stage. It first clears leftover melee effects from the previous
	/// swing, then falls back to idle if the weapon is disabled, or leaves everything to
	/// CheckSpecialAttack when that returns true. Otherwise it keeps the charge effects and
	/// animation going and turns a pending request into a light, medium or heavy swing.
	/// </summary>
	private void HandleMeleeAttackCharge()
	{
		StopVFX(ref m_VfxMelee, true);
		StopVFXList(ref m_VfxMeleeAdditional, true);
		if (IsWeaponDisabled(CurrentWeaponType, CurrentWeaponTag))
		{
			PlayAimOrIdle();
			PlayWeaponAnims("Idle", -1f);
		}
		else if (CheckSpecialAttack())
		{
		}
		else
		{
			// Spawns the charge effect only when neither slot has one active, so it starts once
			// per charge rather than on every call.
			if (!IsVFXActive(ref m_VfxOverheatCharge, 0) && !IsVFXActive(ref m_VfxOverheatCharge, 1))
			{
				GameObject overheatChargePrefab = OverheatChargePrefab(false);
				if (overheatChargePrefab != null)
				{
					m_VfxOverheatCharge[1] = VisualEffect.Play(overheatChargePrefab, m_Weapons[1].m_GameObject, null, 0u, 1f, null);
					AddAdditionalOverheatChargeVFX(1, false);
					if (m_DualWeapons)
					{
						m_VfxOverheatCharge[0] = VisualEffect.Play(overheatChargePrefab, m_Weapons[0].m_GameObject, null, 0u, 1f, null);
						AddAdditionalOverheatChargeVFX(0, false);
					}
				}
			}
			// Once the upper-body charge animation has finished, the fully charged loop plays and
			// the method returns, so a pending request is not turned into an attack on this call.
			if (m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER))
			{
				AnimationData chargeFull = m_CurrentWeaponData.m_MeleeAnims.m_ChargeFull;
				if (chargeFull != null)
				{
					if (!IsVFXActive(ref m_VfxFullyCharged, 0) && !IsVFXActive(ref m_VfxFullyCharged, 1))
					{
						GameObject fullyChargedPrefab = FullyChargedPrefab(false);
						if (fullyChargedPrefab != null)
						{
							m_VfxFullyCharged[1] = VisualEffect.Play(fullyChargedPrefab, m_Weapons[1].m_GameObject, null, 0u, 1f, null);
							AddAdditionalFullyChargedVFX(1, false);
							if (m_DualWeapons)
							{
								m_VfxFullyCharged[0] = VisualEffect.Play(fullyChargedPrefab, m_Weapons[0].m_GameObject, null, 0u, 1f, null);
								AddAdditionalFullyChargedVFX(0, false);
							}
						}
					}
					ForcePlayAnim(chargeFull.m_AnimName, -1f);
					PlayWeaponAnims("ChargeLoop", -1f);
					return;
				}
			}
			else
			{
				// Maps the combat rate modifier to playback speed: below 1 the speed rises
				// linearly, at 1 or above it is the reciprocal. Example: modifier 0.8 gives 1 +
				// 0.2 = 1.2, and modifier 2 gives 0.5.
				float animSpeed = 1f;
				if (this.m_CombatEffect)
				{
					float currentRateModifier = this.m_CombatEffect.CurrentRateModifier;
					if (currentRateModifier < 1f)
					{
						animSpeed *= 1f + (1f - currentRateModifier);
					}
					else
					{
						animSpeed *= 1f / currentRateModifier;
					}
				}
				// Writes the layer speed only when it differs from the current one.
				if (m_PlayerControl.GetAnimationController().GetAnimSpeedOnLayer(UPPER_BODY_LAYER) != animSpeed)
				{
					m_PlayerControl.GetAnimationController().SetAnimSpeedOnLayer(UPPER_BODY_LAYER, animSpeed);
				}
			}
			if (m_AttackActioned == WeaponControlClient.AttackStage.Attack_Requested)
			{
				AnimationData animationData = null;
				WeaponControl.MeleeAttackType meleeAttackType = WeaponControl.MeleeAttackType.Light;
				// The tier depends on how far the charge animation has played. With
				// MediumAttackFrame 10 and HeavyAttackFrame 20, frame 15 gives Medium and frame 25
				// gives Heavy. Without a pending request, none of this runs.
				float animFrameOnLayer = m_PlayerControl.GetAnimationController().GetAnimFrameOnLayer(UPPER_BODY_LAYER);
				if (animFrameOnLayer < m_CurrentWeaponData.m_MeleeAnims.m_MediumAttackFrame)
				{
					animationData = m_CurrentWeaponData.m_MeleeAnims.m_LightAttack;
					meleeAttackType = WeaponControl.MeleeAttackType.Light;
				}
				else if (animFrameOnLayer < m_CurrentWeaponData.m_MeleeAnims.m_HeavyAttackFrame)
				{
					animationData = m_CurrentWeaponData.m_MeleeAnims.m_MediumAttack;
					meleeAttackType = WeaponControl.MeleeAttackType.Medium;
				}
				else
				{
					animationData = m_CurrentWeaponData.m_MeleeAnims.m_HeavyAttack;
					meleeAttackType = WeaponControl.MeleeAttackType.Heavy;
				}
				PlayMeleeChargeAttackAnim(animationData, meleeAttackType);
			}
		}
	}

	/// <summary>
	/// A fully charged weapon skips the frame check, so a pending request always becomes a heavy
	/// attack.
	/// </summary>
	private void HandleMeleeFullyCharged()
	{
		if (IsWeaponDisabled(CurrentWeaponType, CurrentWeaponTag))
		{
			PlayAimOrIdle();
			PlayWeaponAnims("Idle", -1f);
		}
		else if (CheckSpecialAttack())
		{
		}
		else if (m_AttackActioned == WeaponControlClient.AttackStage.Attack_Requested)
		{
			AnimationData heavyAttack = m_CurrentWeaponData.m_MeleeAnims.m_HeavyAttack;
			PlayMeleeChargeAttackAnim(heavyAttack, WeaponControl.MeleeAttackType.Heavy);
		}
	}

	/// <summary>
	/// Does nothing if attackAnim is null, which leaves the stage at Attack_Requested. Otherwise it
	/// replaces the charge effects with the swing effects for the tier, plays the animation and
	/// reports the attack.
	/// </summary>
	private void PlayMeleeChargeAttackAnim(AnimationData attackAnim, WeaponControl.MeleeAttackType attackType)
	{
		if (attackAnim != null)
		{
			StopVFX(ref m_VfxOverheatCharge, true);
			StopVFXList(ref m_VfxOverheatChargeAdditional, true);
			StopVFX(ref m_VfxFullyCharged, true);
			StopVFXList(ref m_VfxFullyChargedAdditional, true);
			GameObject meleeVfxPrefab = MeleeAttackVFXPrefab(attackType, false);
			if (meleeVfxPrefab != null)
			{
				m_VfxMelee[1] = VisualEffect.Play(meleeVfxPrefab, m_Weapons[1].m_GameObject, null, 0u, 1f, null);
				BodyVFX(1, false);
				AddAdditionalMeleeVFX(attackType, 1, false);
				if (m_DualWeapons)
				{
					m_VfxMelee[0] = VisualEffect.Play(meleeVfxPrefab, m_Weapons[0].m_GameObject, null, 0u, 1f, null);
					BodyVFX(0, false);
					AddAdditionalMeleeVFX(attackType, 0, false);
				}
			}
			PlayAnim(attackAnim.m_AnimName, -1f);
			PlayWeaponAnims("Idle", -1f);
			if (m_NetClient)
			{
				// Melee sends zero origin and direction vectors; the last argument is true only
				// for light attacks.
				m_NetClient.Attack(Vector3.zero, Vector3.zero, m_PlayerTargeting.CriticalChance(), attackType == WeaponControl.MeleeAttackType.Light);
			}
			GameObject impactDecal;
			GameObject impactVfx = ImpactVFXPrefab(out impactDecal, false);
			GameObject[] impactVfxAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, false);
			GameObject[] impactDecalAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, false);
			// Impact effects are spawned only if there is a prefab or module additions, and only
			// if the current target has a target handler to supply the hit point.
			if (impactVfx != null || impactVfxAdditions != null)
			{
				if (m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null)
				{
					DoImpactVFX(impactVfx, impactVfxAdditions, impactDecal, impactDecalAdditions, m_PlayerTargeting.m_CurrentTarget.Object(), m_PlayerTargeting.m_CurrentTarget.TargetHandler().TargetPoint(), true);
				}
			}
			// The stage must be Attack_Fired before CanAttack is cleared, so that this request is
			// not processed again; clearing CanAttack then runs the setter's timing and fire-type
			// bookkeeping.
			m_AttackActioned = WeaponControlClient.AttackStage.Attack_Fired;
			CanAttack = false;
		}
	}

	/// <summary>
	/// Ends the swing: once the upper-body attack animation finishes, it blends out and removes the
	/// melee effects.
	/// </summary>
	private void HandleMeleeAttack()
	{
		if (CheckSpecialAttack())
		{
		}
		else
		{
			if (m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER))
			{
				BlendOutUpperBodyAnim();
				StopVFX(ref m_VfxMelee, true);
				StopVFXList(ref m_VfxMeleeAdditional, true);
			}
		}
	}

	/// <summary>
	/// Called at the top of both saw stage handlers, so damage is reported while the saw is
	/// running. A normal request needs CanAttack and no pending weapon-state restore. A special
	/// request is checked separately, without those conditions, and both can be consumed in the
	/// same call.
	/// </summary>
	private void HandleSawAttackDamage()
	{
		if (CanAttack && !m_WaitingForRestoreWeaponState && m_AttackActioned == WeaponControlClient.AttackStage.Attack_Requested)
		{
			if (m_NetClient)
			{
				m_NetClient.Attack(Vector3.zero, Vector3.zero, m_PlayerTargeting.CriticalChance(), false);
			}
			BodyVFX(1, false);
			GameObject impactDecal;
			GameObject impactVfx = ImpactVFXPrefab(out impactDecal, false);
			GameObject[] impactVfxAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, false);
			GameObject[] impactDecalAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, false);
			if (impactVfx != null || impactVfxAdditions != null)
			{
				if (m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null)
				{
					DoImpactVFX(impactVfx, impactVfxAdditions, impactDecal, impactDecalAdditions, m_PlayerTargeting.m_CurrentTarget.Object(), m_PlayerTargeting.m_CurrentTarget.TargetHandler().TargetPoint(), true);
				}
			}
			m_AttackActioned = WeaponControlClient.AttackStage.Attack_Fired;
			CanAttack = false;
		}
		if (m_AttackSpecial == WeaponControlClient.AttackStage.Attack_Requested)
		{
			if (m_NetClient != null)
			{
				m_NetClient.AttackSpecial(Vector3.zero, Vector3.zero);
			}
			DisableWeaponsForSpecialAttackDuration();
			GameObject specialImpactDecal;
			// The special branch passes true to the prefab and addition lookups, so they return
			// special-attack variants.
			GameObject specialImpactVfx = ImpactVFXPrefab(out specialImpactDecal, true);
			GameObject[] specialImpactVfxAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, true);
			GameObject[] specialImpactDecalAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, true);
			if (specialImpactVfx != null || specialImpactVfxAdditions != null)
			{
				if (m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null)
				{
					DoImpactVFX(specialImpactVfx, specialImpactVfxAdditions, specialImpactDecal, specialImpactDecalAdditions, m_PlayerTargeting.m_CurrentTarget.Object(), m_PlayerTargeting.m_CurrentTarget.TargetHandler().TargetPoint(), true);
				}
			}
			m_AttackSpecial = WeaponControlClient.AttackStage.Attack_Fired;
		}
	}

	/// <summary>
	/// Cycles through the saw animation sets. With three sets the index goes 0, 1, 2, 0.
	/// </summary>
	private void IncrementSawAttackIndex()
	{
		this.m_CurrentAttackIndex++;
		if (m_CurrentAttackIndex >= m_CurrentWeaponData.m_SawAnims.Length)
		{
			this.m_CurrentAttackIndex = 0;
		}
	}

	/// <summary>
	/// Waits for the saw start animation to finish. It then plays the grind if overheat is still
	/// Firing; otherwise it plays the early-out and moves to the next animation set.
	/// </summary>
	private void HandleSawAttackStart()
	{
		HandleSawAttackDamage();
		if (CheckSpecialAttack())
		{
		}
		else if (m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER))
		{
			AnimationData animationData = m_CurrentWeaponData.m_SawAnims[this.m_CurrentAttackIndex].m_Grind;
			if (CurrentOverheatState != WeaponControlClient.OverheatState.Firing)
			{
				animationData = m_CurrentWeaponData.m_SawAnims[this.m_CurrentAttackIndex].m_EarlyOut;
				IncrementSawAttackIndex();
			}
			ForcePlayAnim(animationData.m_AnimName, -1f);
		}
	}

	/// <summary>
	/// As soon as overheat stops Firing, the loop-end plays at once and the set index advances.
	/// While firing continues, the loop animation is restarted each time it finishes.
	/// </summary>
	private void HandleSawAttackGrindAndLoop()
	{
		HandleSawAttackDamage();
		if (CheckSpecialAttack())
		{
		}
		else
		{
			if (CurrentOverheatState != WeaponControlClient.OverheatState.Firing)
			{
				ForcePlayAnim(m_CurrentWeaponData.m_SawAnims[this.m_CurrentAttackIndex].m_GrindLoopEnd.m_AnimName, -1f);
				IncrementSawAttackIndex();
			}
			else if (m_PlayerControl.GetAnimationController().IsAnimFinishedOnLayer(UPPER_BODY_LAYER))
			{
				AnimationData loop = m_CurrentWeaponData.m_SawAnims[this.m_CurrentAttackIndex].m_Loop;
				ForcePlayAnim(loop.m_AnimName, -1f);
			}
		}
	}

	/// <summary>
	/// Keeps beam effects matched to the fire input and the current target. It stops them when
	/// firing should end, attaches the targeted or untargeted beam prefab when none is active, and
	/// points active beams at the current target.
	/// </summary>
	public void HandleBeamWeapon()
	{
		// A running special timer means a special beam is active; a special that applies to the
		// user itself bypasses beam handling entirely.
		bool isSpecial = m_SpecialAttackTimer > 0f;
		if (isSpecial && m_CurrentWeaponData.m_SpecialAppliesToSelf)
		{
			return;
		}
		// A change of target removes the existing beams, and the branches below attach new ones in
		// the same call because no beam is active any more.
		if (m_LastTarget != m_PlayerTargeting.m_CurrentTarget.Object())
		{
			StopVFX(ref m_VfxBeam, false);
			StopVFXList(ref m_VfxBeamAdditional, false);
		}
		// Outside a special, releasing fire, spawning, a full charge factor or an overheat state
		// other than Firing ends the beam. A special beam ignores those checks but still needs a
		// beam weapon, a selected weapon and a living player.
		if (m_CurrentWeaponIndex == WEAPONINDEX_NONE || (!isSpecial && (!m_PlayerControl.IsHoldingFire() || m_IsSpawning || m_CurrentOverheatChargeFactor >= 1f || CurrentOverheatState != WeaponControlClient.OverheatState.Firing)) || m_CurrentWeaponData.m_WeaponType != WeaponType.Beam || !m_HealthComponent.IsAlive)
		{
			if (IsVFXActive(ref m_VfxBeam, 0) || IsVFXActive(ref m_VfxBeam, 1))
			{
				StopVFX(ref m_VfxBeam, false);
				StopVFXList(ref m_VfxBeamAdditional, false);
			}
		}
		else if (m_PlayerTargeting.m_CurrentTarget.Object() != null)
		{
			GameObject beamPrefab = BeamPrefab(isSpecial);
			if (m_DualWeapons)
			{
				// In Alternating mode the firing slot changes only when both beams are off, at the
				// start of a new burst; (x + 1) & 1 turns 0 into 1 and 1 into 0.
				if (m_CurrentWeaponData.m_PrimaryModuleData[m_CurrentModuleIndex].m_DualWeaponFireMode == ModuleData.DualWeaponFireMode.Alternating)
				{
					if (!IsVFXActive(ref m_VfxBeam, 0) && !IsVFXActive(ref m_VfxBeam, 1))
					{
						m_LastDualWeaponFired = (m_LastDualWeaponFired + 1) & 1;
					}
					if (!IsVFXActive(ref m_VfxBeam, m_LastDualWeaponFired))
					{
						AttachVFX(m_LastDualWeaponFired, beamPrefab, ref m_VfxBeam, true);
						AddAdditonalBeamVFX(m_LastDualWeaponFired, isSpecial);
					}
				}
				else if (!IsVFXActive(ref m_VfxBeam, 0) && !IsVFXActive(ref m_VfxBeam, 1))
				{
					// In the other dual mode, both slots attach together, and only when neither is
					// active.
					for (int i = 0; i < 2; i++)
					{
						AttachVFX(i, beamPrefab, ref m_VfxBeam, true);
						AddAdditonalBeamVFX(i, isSpecial);
					}
				}
			}
			else if (!IsVFXActive(ref m_VfxBeam, 0))
			{
				AttachVFX(0, beamPrefab, ref m_VfxBeam, true);
				AddAdditonalBeamVFX(0, isSpecial);
			}
			// Active beams and their additional effects are re-aimed on every call; muzzle flash
			// effects are re-aimed only during a special.
			Transform currentTarget = GetCurrentTarget();
			for (int j = 0; j < 2; j++)
			{
				if (IsVFXActive(ref m_VfxBeam, j))
				{
					m_VfxBeam[j].Target = currentTarget;
				}
				for (int k = 0; k < m_VfxBeamAdditional[j].Count; k++)
				{
					if (IsVFXActive(ref m_VfxBeamAdditional, j, k))
					{
						m_VfxBeamAdditional[j][k].Target = currentTarget;
					}
				}
				if (isSpecial)
				{
					if (IsVFXActive(ref m_VfxMuzzleFlash, j))
					{
						m_VfxMuzzleFlash[j].Target = currentTarget;
					}
					for (int l = 0; l < m_VfxMuzzleFlashAdditional[j].Count; l++)
					{
						if (IsVFXActive(ref m_VfxMuzzleFlashAdditional, j, l))
						{
							m_VfxMuzzleFlashAdditional[j][l].Target = currentTarget;
						}
					}
				}
			}
		}
		else
		{
			// With no target, the no-target prefab is used through AttachVFXConditional, and only
			// if that prefab exists.
			GameObject beamNoTargetPrefab = BeamNoTargetPrefab(isSpecial);
			if (beamNoTargetPrefab)
			{
				if (m_DualWeapons)
				{
					if (m_CurrentWeaponData.m_PrimaryModuleData[m_CurrentModuleIndex].m_DualWeaponFireMode == ModuleData.DualWeaponFireMode.Alternating)
					{
						if (!IsVFXActive(ref m_VfxBeam, 0) && !IsVFXActive(ref m_VfxBeam, 1))
						{
							m_LastDualWeaponFired = (m_LastDualWeaponFired + 1) & 1;
						}
						if (!IsVFXActive(ref m_VfxBeam, m_LastDualWeaponFired))
						{
							AttachVFXConditional(m_LastDualWeaponFired, beamNoTargetPrefab, ref m_VfxBeam, false);
							AddAdditonalBeamNoTargetVFX(m_LastDualWeaponFired, isSpecial);
						}
					}
					else if (!IsVFXActive(ref m_VfxBeam, 0) && !IsVFXActive(ref m_VfxBeam, 1))
					{
						for (int m = 0; m < 2; m++)
						{
							AttachVFXConditional(m, beamNoTargetPrefab, ref m_VfxBeam, false);
							AddAdditonalBeamNoTargetVFX(m, isSpecial);
						}
					}
				}
				else if (!IsVFXActive(ref m_VfxBeam, 0))
				{
					AttachVFXConditional(0, beamNoTargetPrefab, ref m_VfxBeam, false);
					AddAdditonalBeamNoTargetVFX(0, isSpecial);
				}
			}
		}
	}

	/// <summary>
	/// Returns true only when a FirePlayerProjectile call has been sent to the server. The tracer
	/// path, visual-only shots, beam weapons, self-applied specials and error cases all return
	/// false.
	/// </summary>
	public bool FireProjectile(int weaponIndex, Vector3 origin, Vector3 direction, bool visualOnly = false, bool special = false, bool noImpact = false)
	{
		// Visual-only shots are dropped when weapon effects are disabled.
		if (visualOnly && m_DisableWeaponVFX)
		{
			return false;
		}
		int moduleUid = 0;
		if (special)
		{
			// moduleUid comes from the special or primary module list at m_CurrentModuleIndex; a
			// special that applies to the user itself fires nothing.
			moduleUid = m_CurrentWeaponData.m_SpecialModuleData[m_CurrentModuleIndex].m_uid;
			if (m_CurrentWeaponData.m_SpecialAppliesToSelf)
			{
				return false;
			}
		}
		else
		{
			moduleUid = m_CurrentWeaponData.m_PrimaryModuleData[m_CurrentModuleIndex].m_uid;
		}
		direction.Normalize();
		Quaternion rotation = Vector3Extensions.AlignToDir(direction);
		GameObject projectilePrefab = ProjectilePrefab(special);
		if (projectilePrefab != null)
		{
			Projectile projectile = projectilePrefab.GetComponent<Projectile>();
			// Tracer projectiles are launched locally and then return false, so they never reach
			// the server call below.
			if (projectile != null && projectile.m_Type == Projectile.Type.Tracer)
			{
				this.m_TracerFrameCount[weaponIndex]++;
				m_TracerDirections[weaponIndex] = direction;
				GameObject projectileVfx = ProjectileVFXPrefab(special);
				GameObject[] projectileVfxAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ProjectileVFXPrefab, m_CurrentWeaponIndex, special);
				GameObject impactVfx = null;
				GameObject[] impactVfxAdditions = null;
				GameObject impactDecal = null;
				GameObject[] impactDecalAdditions = null;
				if (!noImpact)
				{
					impactVfx = ImpactVFXPrefab(out impactDecal, special);
					impactVfxAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, special);
					impactDecalAdditions = m_ModuleController.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, special);
				}
				float targetingRange = m_CurrentWeaponData.m_TargetingData.m_TargetingRange;
				Ray ray = new Ray(origin, direction.normalized);
				RaycastHit raycastHit;
				// A hit shortens the tracer to the hit distance minus 0.5: with a range of 30 and
				// a hit at 12, the length becomes 11.5. A hit within 0.5 units gives a length of 0
				// or less, which keeps the full range.
				bool hitSomething = PhysicsExtension.RaycastAllIgnoreFaction(ray, targetingRange, FactionProvider.GetFaction(base.gameObject, true), out raycastHit, collider, -1f, false, false);
				if (hitSomething)
				{
					float magnitude = (raycastHit.point - origin).magnitude;
					magnitude -= 0.5f;
					if (magnitude < targetingRange && magnitude > 0f)
					{
						targetingRange = magnitude;
					}
				}
				// The ray is still used for the length, but with noImpact the tracer is launched
				// as a non-hit.
				if (noImpact)
				{
					hitSomething = false;
				}
				// A single tracer along the aim direction is used when the per-shot maximum is 1
				// or less, or when targeting is not a cone.
				int tracersLeft = m_CurrentWeaponData.m_ConeMaxTracersPerShot;
				if (tracersLeft <= 1 || m_CurrentWeaponData.m_TargetingData.m_Type != TargetingData.TargetingType.Cone)
				{
					float length = targetingRange;
					Projectile.Launch(base.gameObject, projectilePrefab, origin, rotation, length, m_PlayerTargeting.m_CurrentTarget.Object(), moduleUid, special, hitSomething, projectileVfx, projectileVfxAdditions, impactVfx, impactVfxAdditions, m_CurrentWeaponData, m_CurrentWeaponData.m_WeaponNamesForAudio, impactDecal, impactDecalAdditions);
				}
				else
				{
					// roll % 4 == 0 holds for 25 of the 100 possible rolls (25%); visual-only
					// shots use % 10, which holds for 10%.
					int tracerChance = 4;
					if (visualOnly)
					{
						tracerChance = 10;
					}
					int roll = UnityEngine.Random.Range(0, 100);
					if (tracersLeft != 0 && roll % tracerChance == 0)
					{
						float length = targetingRange;
						Projectile.Launch(base.gameObject, projectilePrefab, origin, rotation, length, m_PlayerTargeting.m_CurrentTarget.Object(), moduleUid, special, hitSomething, projectileVfx, projectileVfxAdditions, impactVfx, impactVfxAdditions, m_CurrentWeaponData, m_CurrentWeaponData.m_WeaponNamesForAudio, impactDecal, impactDecalAdditions);
						tracersLeft--;
					}
					// After the central chance roll, each cone target gets a tracer with the same
					// chance while the budget lasts. The while loop then spends all remaining
					// tracers on random spread, so exactly m_ConeMaxTracersPerShot tracers are
					// launched. Example: with 5, a central hit and one of two cone targets hit, 3
					// spread tracers follow.
					if (m_CurrentWeaponData.m_TargetingData.m_Type == TargetingData.TargetingType.Cone && tracersLeft != 0)
					{
						for (int i = 0; i < m_PlayerTargeting.NumConeTargets(); i++)
						{
							roll = UnityEngine.Random.Range(0, 100);
							Vector3 toTarget = m_PlayerTargeting.ConeTargetWorldPosition(i) - origin;
							if (tracersLeft != 0 && roll % tracerChance == 0)
							{
								Projectile.Launch(base.gameObject, projectilePrefab, origin, Vector3Extensions.AlignToDir(toTarget), targetingRange, m_PlayerTargeting.ConeTarget(i), moduleUid, special, true, projectileVfx, projectileVfxAdditions, impactVfx, impactVfxAdditions, m_CurrentWeaponData, m_CurrentWeaponData.m_WeaponNamesForAudio, impactDecal, impactDecalAdditions);
								tracersLeft--;
							}
						}
						while (tracersLeft > 0)
						{
							Vector3 eulerAngles = rotation.eulerAngles;
							float halfConeAngle = m_CurrentWeaponData.m_TargetingData.m_ConeAngle * 0.5f;
							// The spread is a random pitch and yaw offset of up to half the cone
							// angle either way, with no roll.
							eulerAngles += new Vector3(UnityEngine.Random.Range(-halfConeAngle, halfConeAngle), UnityEngine.Random.Range(-halfConeAngle, halfConeAngle), 0f);
							Quaternion tracerRotation;
							tracerRotation = new Quaternion
							{
								eulerAngles = eulerAngles
							};
							// Random spread tracers are launched as non-hits whenever there is a
							// current target or any cone target.
							if (m_PlayerTargeting.m_CurrentTarget.Object() != null || m_PlayerTargeting.NumConeTargets() > 0)
							{
								hitSomething = false;
							}
							Projectile.LaunchTracerNoTarget(base.gameObject, projectilePrefab, origin, tracerRotation, targetingRange, moduleUid, special, hitSomething, projectileVfx, projectileVfxAdditions, impactVfx, impactVfxAdditions, m_CurrentWeaponData, m_CurrentWeaponData.m_WeaponNamesForAudio, impactDecal, impactDecalAdditions);
							tracersLeft--;
						}
					}
				}
				return false;
			}
		}
		if (visualOnly || (m_CurrentWeaponData != null && m_CurrentWeaponData.m_WeaponType == WeaponType.Beam))
		{
			return false;
		}
		// Homing uses the lock-on factor unless the weapon forces full homing (1).
		ProjectileTargetListenerData launchParams = new ProjectileTargetListenerData();
		launchParams.m_Target = m_PlayerTargeting.m_CurrentTarget.Object();
		launchParams.m_HomingCapability = m_PlayerTargeting.LockOnFactor();
		// A module index of -1 logs an error and fires nothing.
		if (m_CurrentModuleIndex != -1)
		{
			if (m_CurrentWeaponData == null)
			{
				Logger.Error<GameLog>(GameLog.PLAYER, new object[]
				{
					"WeaponControl::FireProjectile m_CurrentWeaponData is null"
				});
				return false;
			}
			if (m_CurrentWeaponData.m_AlwaysFullHoming)
			{
				launchParams.m_HomingCapability = 1f;
			}
			Projectile.Launch(base.gameObject, m_CurrentWeaponIndex, m_CurrentWeaponData, origin, rotation, moduleUid, special, 0, 0f, 1f, 1f, m_DisableProjectileVFX, null, launchParams);
		}
		else
		{
			Logger.Error<GameLog>(GameLog.PLAYER, new object[]
			{
				"WeaponControl::FireProjectile invalid m_CurrentModuleIndex: " + m_CurrentModuleIndex
			});
			return false;
		}
		if (m_NetClient)
		{
			ProjectileTargetData targetInfo = new ProjectileTargetData();
			if (m_PlayerTargeting.m_CurrentTarget.Object() != null)
			{
				// Identifies the target to the server by the network view found in its parents
				// plus the transform path from that view down to the targeted child object.
				uLinkNetworkView targetView = GameObjectExtensions.GetComponentInParents<uLinkNetworkView>(m_PlayerTargeting.m_CurrentTarget.Object(), true);
				if (targetView)
				{
					uLink.NetworkView networkView = uLink.NetworkView.Get(targetView.gameObject);
					if (networkView)
					{
						targetInfo.m_ViewID = networkView.viewID;
						targetInfo.m_ChildObjectPath = TransformExtensions.GetPathToParent(m_PlayerTargeting.m_CurrentTarget.Object().transform, targetView.transform);
						targetInfo.m_HomingCapability = m_PlayerTargeting.LockOnFactor();
						if (m_CurrentWeaponData.m_AlwaysFullHoming)
						{
							targetInfo.m_HomingCapability = 1f;
						}
					}
				}
			}
			// The server receives the weapon, module, critical chance, special flag, origin,
			// normalized direction and target info.
			uLink.NetworkView.Get(this).RPC("FirePlayerProjectile", uLink.RPCMode.Server, new object[]
			{
				m_CurrentWeaponIndex,
				m_CurrentModuleIndex,
				m_PlayerTargeting.CriticalChance(),
				special,
				origin,
				direction,
				targetInfo
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// Side effects run only when the value changes; assigning the current value just stores it
	/// again.
	/// </summary>
	public bool CanAttack
	{
		get
		{
			return m_CanAttack;
		}
		set
		{
			// On a true-to-false change it stamps the attack time, sets the start time if it is
			// not already set, and updates state by fire type. Ammo weapons lose one round.
			// Overheat weapons enter Firing, and saws start their start animation from the current
			// set. Charge weapons reset the charge factor and switch from Charging to Reloading.
			if (!value && m_CanAttack)
			{
				m_LastAttackTime = Time.time;
				if (m_StartAttackTime <= 0f)
				{
					m_StartAttackTime = m_LastAttackTime;
				}
				if (m_CurrentWeaponData)
				{
					switch (m_CurrentWeaponData.m_FireType)
					{
					case WeaponData.FireType.Ammo:
						this.AmmoInClip--;
						break;
					case WeaponData.FireType.Overheat:
						if (CurrentOverheatState != WeaponControlClient.OverheatState.Firing)
						{
							m_StartingOverheatChargeFactor = m_CurrentOverheatChargeFactor;
							CurrentOverheatState = WeaponControlClient.OverheatState.Firing;
							m_StartAttackTime = m_LastAttackTime;
							if (m_CurrentWeaponData.m_WeaponType == WeaponType.Saw)
							{
								// For saws the current animation-set index is stored in
								// m_LastDualWeaponFired.
								m_LastDualWeaponFired = m_CurrentAttackIndex;
								ForcePlayAnim(m_CurrentWeaponData.m_SawAnims[this.m_CurrentAttackIndex].m_Start.m_AnimName, -1f);
							}
						}
						m_LastTracerTime = m_LastAttackTime;
						break;
					case WeaponData.FireType.Charge:
						if (CurrentChargeState == WeaponControlClient.ChargeState.Charging)
						{
							m_CurrentOverheatChargeFactor = 0f;
							m_StartAttackTime = 0f;
							CurrentChargeState = WeaponControlClient.ChargeState.Reloading;
						}
						break;
					}
				}
			}
			else if (!m_CanAttack && value)
			{
				// On a false-to-true change the attack and tracer timestamps are cleared.
				m_LastAttackTime = 0f;
				m_LastTracerTime = 0f;
			}
			m_CanAttack = value;
		}
	}

	/// <summary>
	/// Capped at the clip size but not bounded below: with a clip of 30, assigning 35 stores 30.
	/// </summary>
	public int AmmoInClip
	{
		get
		{
			return this.m_AmmoInClip;
		}
		set
		{
			this.m_AmmoInClip = value;
			if (m_CurrentWeaponData && value > m_CurrentWeaponData.m_ClipSize)
			{
				this.m_AmmoInClip = m_CurrentWeaponData.m_ClipSize;
			}
		}
	}

	/// <summary>
	/// Stored clamped to 0..1, so 1.4 becomes 1.
	/// </summary>
	public float ChargeOverheatFactor
	{
		get
		{
			return this.m_CurrentOverheatChargeFactor;
		}
		set
		{
			this.m_CurrentOverheatChargeFactor = Mathf.Clamp01(value);
		}
	}

	/// <summary>
	/// Queues an attack only from Attack_None, while attacking is allowed, no weapon-state restore
	/// is pending and the weapon is not disabled. For charge weapons the charge effects are cleared
	/// at the moment of release.
	/// </summary>
	public void ForceAttack()
	{
		if (CanAttack && !m_WaitingForRestoreWeaponState && m_AttackActioned == WeaponControlClient.AttackStage.Attack_None)
		{
			bool canFire = true;
			if (IsWeaponDisabled(CurrentWeaponType, CurrentWeaponTag))
			{
				canFire = false;
			}
			if (canFire)
			{
				m_AttackActioned = WeaponControlClient.AttackStage.Attack_Requested;
				if (m_CurrentWeaponData && m_CurrentWeaponData.m_FireType == WeaponData.FireType.Charge)
				{
					StopVFX(ref m_VfxOverheatCharge, true);
					StopVFXList(ref m_VfxOverheatChargeAdditional, true);
					StopVFX(ref m_VfxFullyCharged, true);
					StopVFXList(ref m_VfxFullyChargedAdditional, true);
				}
			}
		}
	}

	/// <summary>
	/// Stored clamped to 0..300: 450 becomes 300 and -5 becomes 0.
	/// </summary>
	public float ICR
	{
		get
		{
			return this.m_ICR;
		}
		set
		{
			this.m_ICR = Mathf.Clamp(value, 0f, 300f);
		}
	}

	private void SetDefaultCameraOffsets()
	{
		m_PlayerInterface.GetThirdPersonCamera().SetDestinationOffsetsToDefault();
	}

	/// <summary>
	/// Uses the weapon's base camera offsets when they are active; otherwise it falls back to the
	/// camera's default offsets.
	/// </summary>
	private void SetBaseCameraOffsets()
	{
		if (m_CurrentWeaponData.m_CameraModifierInfo.m_BaseCameraOffsets.m_Active)
		{
			m_PlayerInterface.GetThirdPersonCamera().SetDestinationOffsets(m_CurrentWeaponData.m_CameraModifierInfo.m_BaseCameraOffsets);
		}
		else
		{
			SetDefaultCameraOffsets();
		}
	}

	/// <summary>
	/// Same as the base offsets, but uses the weapon's aim offsets.
	/// </summary>
	private void SetAimCameraOffsets()
	{
		if (m_CurrentWeaponData.m_CameraModifierInfo.m_AimCameraOffsets.m_Active)
		{
			m_PlayerInterface.GetThirdPersonCamera().SetDestinationOffsets(m_CurrentWeaponData.m_CameraModifierInfo.m_AimCameraOffsets);
		}
		else
		{
			SetDefaultCameraOffsets();
		}
	}

	/// <summary>
	/// False when there is no weapon data; true only for overheat weapons whose state is Firing.
	/// </summary>
	public override bool OverheatFiring()
	{
		return m_CurrentWeaponData && m_CurrentWeaponData.m_FireType == WeaponData.FireType.Overheat && CurrentOverheatState == WeaponControlClient.OverheatState.Firing;
	}

	/// <summary>
	/// PlayAnim and ForcePlayAnim both pass straight through to the player's animation controller;
	/// the attack code uses ForcePlayAnim for the saw and charge-loop transitions.
	/// </summary>
	private void PlayAnim(string animName, float blendTime = -1)
	{
		m_PlayerControl.GetAnimationController().PlayAnim(animName, blendTime);
	}

	private void ForcePlayAnim(string animName, float blendTime = -1)
	{
		m_PlayerControl.GetAnimationController().ForcePlayAnim(animName, blendTime);
	}

	private void UpdateLowerBodyIdle()
	{
	}
}
