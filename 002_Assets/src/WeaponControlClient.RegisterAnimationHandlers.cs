/*
 * Fills two lookup tables that tie weapon animation names to client-side behaviour.
 * m_AnimationHandlers gets one entry per action animation name, paired with the handler method for
 * that kind of action, so many names share one handler. m_WeaponAnimControlNames gets locomotion
 * names, each built from a string in m_WeaponAnimPrefixes plus a fixed suffix, or from a fixed
 * override pattern, and paired with the generic control name it stands for. Nothing here reads
 * either table or calls a handler; entries are only added.
 */
using UnityEngine;

public partial class WeaponControlClient : WeaponControl
{
    /// <summary>
    /// Only adds entries: it never clears, removes or checks for existing keys. Each action name is
    /// a distinct literal. Most names follow the pattern weapon family, then an optional middle
    /// part such as Slash, Cleave or Stab, then the action. An animation name not listed here gets
    /// no handler from this table.
    /// </summary>
    private void RegisterAnimationHandlers()
    {
        // These two names carry no family prefix. HandleDespawn is reached only from
        // GenericWeaponDespawn and MeleeH2H_Slash_Despawn.
        m_AnimationHandlers.Add("GenericWeaponDespawn", HandleDespawn);
        m_AnimationHandlers.Add("GenericWeaponSpawn", HandleSpawn);
        // GenericSelfSpecial is the only name routed to HandleSpecialAttackSelf. Every other
        // special name in this method goes to HandleSpecialAttack.
        m_AnimationHandlers.Add("GenericSelfSpecial", HandleSpecialAttackSelf);
        m_AnimationHandlers.Add("Ranged2H_Spawn", HandleSpawn);
        m_AnimationHandlers.Add("Ranged2H_Aim", HandleAim);
        // Single shots and sustained fire are told apart by handler: Fire goes to HandleFire,
        // FireLoop to HandleFireLoop.
        m_AnimationHandlers.Add("Ranged2H_Fire", HandleFire);
        m_AnimationHandlers.Add("Ranged2H_FireLoop", HandleFireLoop);
        // FireSpecial through FireSpecial4 all share one handler, so the table itself makes no
        // distinction between the variants.
        m_AnimationHandlers.Add("Ranged2H_FireSpecial", HandleSpecialAttack);
        m_AnimationHandlers.Add("Ranged2H_FireSpecial2", HandleSpecialAttack);
        m_AnimationHandlers.Add("Ranged2H_FireSpecial3", HandleSpecialAttack);
        m_AnimationHandlers.Add("Ranged2H_FireSpecial4", HandleSpecialAttack);
        m_AnimationHandlers.Add("Ranged2H_Reload", HandleReload);
        // A charged shot is split across three names. Ranged2H_Charge runs HandleRangedCharge
        // while charging, and Ranged2H_ChargeLoop runs HandleRangedFullyCharged once the loop
        // plays. Ranged2H_ChargeFire then reaches the same HandleFire as an uncharged
        // Ranged2H_Fire.
        m_AnimationHandlers.Add("Ranged2H_ChargeFire", HandleFire);
        m_AnimationHandlers.Add("Ranged2H_Charge", HandleRangedCharge);
        m_AnimationHandlers.Add("Ranged2H_ChargeLoop", HandleRangedFullyCharged);

        // The crossbow family registers only four names: spawn, aim, fire and one special.
        m_AnimationHandlers.Add("Ranged2HCrossbows_Spawn", HandleSpawn);
        m_AnimationHandlers.Add("Ranged2HCrossbows_Aim", HandleAim);
        m_AnimationHandlers.Add("Ranged2HCrossbows_Fire", HandleFire);
        m_AnimationHandlers.Add("Ranged2HCrossbows_FireSpecial", HandleSpecialAttack);

        // The heavy two-handed family follows the Ranged2H layout, but its specials run up to
        // FireSpecial5.
        m_AnimationHandlers.Add("RangedHeavy2H_Spawn", HandleSpawn);
        m_AnimationHandlers.Add("RangedHeavy2H_Aim", HandleAim);
        m_AnimationHandlers.Add("RangedHeavy2H_Fire", HandleFire);
        m_AnimationHandlers.Add("RangedHeavy2H_FireLoop", HandleFireLoop);
        m_AnimationHandlers.Add("RangedHeavy2H_FireSpecial", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedHeavy2H_FireSpecial2", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedHeavy2H_FireSpecial3", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedHeavy2H_FireSpecial4", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedHeavy2H_FireSpecial5", HandleSpecialAttack);
        
        m_AnimationHandlers.Add("RangedBazooka_Spawn", HandleSpawn);
        m_AnimationHandlers.Add("RangedBazooka_Aim", HandleAim);
        m_AnimationHandlers.Add("RangedBazooka_Fire", HandleFire);
        m_AnimationHandlers.Add("RangedBazooka_FireLoop", HandleFireLoop);
        m_AnimationHandlers.Add("RangedBazooka_FireSpecial", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedBazooka_FireSpecial2", HandleSpecialAttack);
        // The bazooka charge trio repeats the Ranged2H pattern: ChargeFire goes to HandleFire,
        // Charge to HandleRangedCharge, and ChargeLoop to HandleRangedFullyCharged.
        m_AnimationHandlers.Add("RangedBazooka_ChargeFire", HandleFire);
        m_AnimationHandlers.Add("RangedBazooka_Charge", HandleRangedCharge);
        m_AnimationHandlers.Add("RangedBazooka_ChargeLoop", HandleRangedFullyCharged);
        
        m_AnimationHandlers.Add("Melee2HCG_Spawn", HandleSpawn);

        // Melee charging uses its own pair of handlers, parallel to the ranged pair. AttackCharge
        // goes to HandleMeleeAttackCharge and AttackChargeLoop to HandleMeleeFullyCharged.
        m_AnimationHandlers.Add("Melee2HCG_Slash_AttackCharge", HandleMeleeAttackCharge);
        m_AnimationHandlers.Add("Melee2HCG_Slash_AttackChargeLoop", HandleMeleeFullyCharged);

        // Light, medium and heavy swings all reach HandleMeleeAttack, so attack strength is not
        // chosen by the handler.
        m_AnimationHandlers.Add("Melee2HCG_Slash_AttackLight", HandleMeleeAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_AttackMedium", HandleMeleeAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_AttackHeavy", HandleMeleeAttack);

        // The eleven special names from here through Melee2HCG_SpecialAttack all share
        // HandleSpecialAttack. The last of them has no Slash middle part.
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttack", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttackA", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttackB", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttackC", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttack2A", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttack2B", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttack2C", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttack3A", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttack3B", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_Slash_SpecialAttack3C", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HCG_SpecialAttack", HandleSpecialAttack);
        
        // Melee2HWG_Spawn has no middle part. Cleave and Smash register no spawn name of their
        // own, while Stab does.
        m_AnimationHandlers.Add("Melee2HWG_Spawn", HandleSpawn);

        m_AnimationHandlers.Add("Melee2HWG_Cleave_AttackCharge", HandleMeleeAttackCharge);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_AttackChargeLoop", HandleMeleeFullyCharged);

        m_AnimationHandlers.Add("Melee2HWG_Cleave_AttackLight", HandleMeleeAttack);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_AttackMedium", HandleMeleeAttack);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_AttackHeavy", HandleMeleeAttack);

        m_AnimationHandlers.Add("Melee2HWG_Cleave_SpecialAttack", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_SpecialAttackA", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_SpecialAttackB", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_SpecialAttackC", HandleSpecialAttack);
        // The numeric suffixes are matched as written, so 05 and 06A keep their leading zero. A
        // clip named SpecialAttack5 would not match this entry.
        m_AnimationHandlers.Add("Melee2HWG_Cleave_SpecialAttack05", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_SpecialAttack06A", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_SpecialAttack06B", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Cleave_SpecialAttack06C", HandleSpecialAttack);

        // Smash repeats the Cleave layout: a charge pair, three swing weights, then specials. Its
        // specials are numbered 2 to 4 and 06A to 06C.
        m_AnimationHandlers.Add("Melee2HWG_Smash_AttackCharge", HandleMeleeAttackCharge);
        m_AnimationHandlers.Add("Melee2HWG_Smash_AttackChargeLoop", HandleMeleeFullyCharged);

        m_AnimationHandlers.Add("Melee2HWG_Smash_AttackLight", HandleMeleeAttack);
        m_AnimationHandlers.Add("Melee2HWG_Smash_AttackMedium", HandleMeleeAttack);
        m_AnimationHandlers.Add("Melee2HWG_Smash_AttackHeavy", HandleMeleeAttack);

        m_AnimationHandlers.Add("Melee2HWG_Smash_SpecialAttack", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Smash_SpecialAttack2", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Smash_SpecialAttack3", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Smash_SpecialAttack4", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Smash_SpecialAttack06A", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Smash_SpecialAttack06B", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Smash_SpecialAttack06C", HandleSpecialAttack);
        
        m_AnimationHandlers.Add("Melee2HWG_Stab_Spawn", HandleSpawn);

        m_AnimationHandlers.Add("Melee2HWG_Stab_AttackCharge", HandleMeleeAttackCharge);
        m_AnimationHandlers.Add("Melee2HWG_Stab_AttackChargeLoop", HandleMeleeFullyCharged);

        m_AnimationHandlers.Add("Melee2HWG_Stab_AttackLight", HandleMeleeAttack);
        m_AnimationHandlers.Add("Melee2HWG_Stab_AttackMedium", HandleMeleeAttack);
        m_AnimationHandlers.Add("Melee2HWG_Stab_AttackHeavy", HandleMeleeAttack);

        m_AnimationHandlers.Add("Melee2HWG_Stab_SpecialAttack", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Stab_SpecialAttackA", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Stab_SpecialAttackB", HandleSpecialAttack);
        m_AnimationHandlers.Add("Melee2HWG_Stab_SpecialAttackC", HandleSpecialAttack);

        // H2H
        m_AnimationHandlers.Add("MeleeH2H_Punch_Spawn", HandleSpawn);

        // Hand-to-hand punches also register the melee charge pair, the same as the two-handed
        // melee families.
        m_AnimationHandlers.Add("MeleeH2H_Punch_AttackCharge", HandleMeleeAttackCharge);
        m_AnimationHandlers.Add("MeleeH2H_Punch_AttackChargeLoop", HandleMeleeFullyCharged);

        m_AnimationHandlers.Add("MeleeH2H_Punch_AttackLight", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_AttackMedium", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_AttackHeavy", HandleMeleeAttack);

        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialAttack", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialAttackA", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialAttackB", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialAttackC", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialAttack2A", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialAttack2B", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialAttack2C", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialAttack3A", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialAttack3B", HandleSpecialAttack);

        // The heal special is routed to the same HandleSpecialAttack as the damaging specials.
        m_AnimationHandlers.Add("MeleeH2H_Punch_SpecialHeal", HandleSpecialAttack);

        m_AnimationHandlers.Add("MeleeH2H_Stab_Spawn", HandleSpawn);
        // Stab, Cleave and Slash hand-to-hand attacks use numbered names instead of light, medium
        // and heavy, and register no charge names. Their attacks therefore only reach
        // HandleMeleeAttack, never the charge handlers.
        m_AnimationHandlers.Add("MeleeH2H_Stab_Attack1", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Stab_Attack2", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Stab_Attack3", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Stab_Attack4", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Stab_SpecialAttack", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Stab_SpecialAttackA", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Stab_SpecialAttackB", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Stab_SpecialAttackC", HandleSpecialAttack);

        m_AnimationHandlers.Add("MeleeH2H_Cleave_Spawn", HandleSpawn);
        m_AnimationHandlers.Add("MeleeH2H_Cleave_Attack1", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Cleave_Attack2", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Cleave_Attack3", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Cleave_Attack4", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Cleave_SpecialAttack", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Cleave_SpecialAttackA", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Cleave_SpecialAttackB", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Cleave_SpecialAttackC", HandleSpecialAttack);

        m_AnimationHandlers.Add("MeleeH2H_Slash_Spawn", HandleSpawn);
        // This is the only despawn name tied to a specific family; every other despawn goes
        // through GenericWeaponDespawn.
        m_AnimationHandlers.Add("MeleeH2H_Slash_Despawn", HandleDespawn);
        // Slash has six numbered attacks where Stab and Cleave have four. All of them go to
        // HandleMeleeAttack.
        m_AnimationHandlers.Add("MeleeH2H_Slash_Attack1", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_Attack2", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_Attack3", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_Attack4", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_Attack5", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_Attack6", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_SpecialAttack", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_SpecialAttackA", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_SpecialAttackB", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_SpecialAttackC", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_SpecialAttack02A", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_SpecialAttack02B", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Slash_SpecialAttack02C", HandleSpecialAttack);

        // The saw attack is a staged sequence. Attack1Start runs HandleSawAttackStart, and
        // Attack1Grind and Attack1Loop share HandleSawAttackGrindAndLoop. Attack1GrindLoopEnd and
        // Attack1EarlyOut both fall back to HandleMeleeAttack, so a full grind and an early exit
        // end through the same handler as an ordinary swing.
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack1Start", HandleSawAttackStart);
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack1Grind", HandleSawAttackGrindAndLoop);
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack1Loop", HandleSawAttackGrindAndLoop);
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack1GrindLoopEnd", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack1EarlyOut", HandleMeleeAttack);

        // The second saw attack mirrors the first name for name, with 2 in place of 1.
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack2Start", HandleSawAttackStart);
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack2Grind", HandleSawAttackGrindAndLoop);
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack2Loop", HandleSawAttackGrindAndLoop);
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack2GrindLoopEnd", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Saw_Attack2EarlyOut", HandleMeleeAttack);
        
        m_AnimationHandlers.Add("MeleeH2H_Saw_SpecialAttack", HandleSpecialAttack);
        m_AnimationHandlers.Add("MeleeH2H_Saw_SpecialAttack2", HandleSpecialAttack);
        // The saw specials are the unnumbered SpecialAttack, SpecialAttack2 and SpecialAttack7. No
        // other numbers in that series are registered.
        m_AnimationHandlers.Add("MeleeH2H_Saw_SpecialAttack7", HandleSpecialAttack);

        // The drill reuses the saw handlers in exactly the same stage order: Start, then Grind and
        // Loop, then GrindLoopEnd or EarlyOut.
        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack1Start", HandleSawAttackStart);
        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack1Grind", HandleSawAttackGrindAndLoop);
        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack1Loop", HandleSawAttackGrindAndLoop);
        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack1GrindLoopEnd", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack1EarlyOut", HandleMeleeAttack);

        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack2Start", HandleSawAttackStart);
        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack2Grind", HandleSawAttackGrindAndLoop);
        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack2Loop", HandleSawAttackGrindAndLoop);
        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack2GrindLoopEnd", HandleMeleeAttack);
        m_AnimationHandlers.Add("MeleeH2H_Drill_Attack2EarlyOut", HandleMeleeAttack);

        m_AnimationHandlers.Add("MeleeH2H_Drill_SpecialAttack", HandleSpecialAttack);

        // The back-mounted family starts at Aim and includes a Reload entry routed to
        // HandleReload.
        m_AnimationHandlers.Add("RangedBackMounted_Aim", HandleAim);
        m_AnimationHandlers.Add("RangedBackMounted_Fire", HandleFire);
        m_AnimationHandlers.Add("RangedBackMounted_FireLoop", HandleFireLoop);
        m_AnimationHandlers.Add("RangedBackMounted_FireSpecial", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedBackMounted_FireSpecial2", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedBackMounted_Reload", HandleReload);

        m_AnimationHandlers.Add("RangedSingleArm_Spawn", HandleSpawn);
        m_AnimationHandlers.Add("RangedSingleArm_Aim", HandleAim);
        m_AnimationHandlers.Add("RangedSingleArm_Fire", HandleFire);
        // Fire2 is a second single-shot name that reaches the same HandleFire as Fire.
        m_AnimationHandlers.Add("RangedSingleArm_Fire2", HandleFire);
        m_AnimationHandlers.Add("RangedSingleArm_FireLoop", HandleFireLoop);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecialA", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecialB", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecialC", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial2", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial3", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial4", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial5", HandleSpecialAttack);
        // FireSpecial5A to 5C sit next to the plain FireSpecial5, and all four share
        // HandleSpecialAttack.
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial5A", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial5B", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial5C", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial6", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial7", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial8", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial9", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedSingleArm_Reload", HandleReload);
        // The single-arm family repeats the ranged charge trio seen for Ranged2H and
        // RangedBazooka.
        m_AnimationHandlers.Add("RangedSingleArm_ChargeFire", HandleFire);
        m_AnimationHandlers.Add("RangedSingleArm_Charge", HandleRangedCharge);
        m_AnimationHandlers.Add("RangedSingleArm_ChargeLoop", HandleRangedFullyCharged);
        m_AnimationHandlers.Add("RangedSingleArm_FireSpecial12", HandleSpecialAttack);

        m_AnimationHandlers.Add("RangedDualArm_Aim", HandleAim);
        m_AnimationHandlers.Add("RangedDualArm_Fire", HandleFire);
        // Fire, FireLeft and FireRight all go to HandleFire, so the table does not separate the
        // two arms.
        m_AnimationHandlers.Add("RangedDualArm_FireLeft", HandleFire);
        m_AnimationHandlers.Add("RangedDualArm_FireRight", HandleFire);
        m_AnimationHandlers.Add("RangedDualArm_FireLoop", HandleFireLoop);
        m_AnimationHandlers.Add("RangedDualArm_FireSpecial", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedDualArm_FireSpecial2", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedDualArm_FireSpecial3", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedDualArm_FireSpecial4", HandleSpecialAttack);
        m_AnimationHandlers.Add("RangedDualArm_Reload", HandleReload);

        // The dual pistols register only left and right fire names, with no plain Fire entry.
        m_AnimationHandlers.Add("RangedDualArmPistols_Aim", HandleAim);
        m_AnimationHandlers.Add("RangedDualArmPistols_Spawn", HandleSpawn);
        m_AnimationHandlers.Add("RangedDualArmPistols_FireLeft", HandleFire);
        m_AnimationHandlers.Add("RangedDualArmPistols_FireRight", HandleFire);
        m_AnimationHandlers.Add("RangedDualArmPistols_FireSpecial", HandleSpecialAttack);

        // Generic
        m_AnimationHandlers.Add("Equipment1", HandleEquipment);
        // Equipment1 to Equipment3 carry no weapon prefix and all go to HandleEquipment.
        m_AnimationHandlers.Add("Equipment2", HandleEquipment);
        m_AnimationHandlers.Add("Equipment3", HandleEquipment);

        // Each prefix produces ten locomotion keys. For a prefix P, the key P_Idle maps to Idle
        // and P_Land maps to Land. An empty m_WeaponAnimPrefixes adds no prefixed keys. A prefix
        // listed twice builds the same ten keys a second time.
        foreach (string prefix in m_WeaponAnimPrefixes)
        {
            m_WeaponAnimControlNames.Add( prefix + "_Idle", "Idle" );
            // Walk keys map to Run control names, so P_WalkForwards resolves to RunForwards, not
            // to a walk control.
            m_WeaponAnimControlNames.Add( prefix + "_WalkForwards", "RunForwards" );
            m_WeaponAnimControlNames.Add( prefix + "_WalkBackwards", "RunBackwards" );
            // The remaining suffixes map to a control name equal to the suffix itself.
            m_WeaponAnimControlNames.Add( prefix + "_StationaryTurnLeft", "StationaryTurnLeft" );
            m_WeaponAnimControlNames.Add( prefix + "_StationaryTurnRight", "StationaryTurnRight" );
            m_WeaponAnimControlNames.Add( prefix + "_JumpLaunch", "JumpLaunch" );
            m_WeaponAnimControlNames.Add( prefix + "_JumpUpPose", "JumpUpPose" );
            m_WeaponAnimControlNames.Add( prefix + "_Fall", "Fall" );
            m_WeaponAnimControlNames.Add( prefix + "_FastFall", "FastFall" );
            m_WeaponAnimControlNames.Add( prefix + "_Land", "Land" );
        }

        // The count of three is fixed and independent of the prefixes. The loop adds nine keys:
        // Idle, WalkForwards and WalkBackwards, each with the suffixes Override0 to Override2.
        for (int i = 0; i < 3; ++i)
        {
            // Concatenating the int gives keys such as Idle_Override0 for i = 0 and Idle_Override2
            // for i = 2. Every override key maps to the same control name as its unprefixed
            // movement.
            m_WeaponAnimControlNames.Add("Idle_Override" + i, "Idle");
            m_WeaponAnimControlNames.Add("WalkForwards_Override" + i, "RunForwards");
            m_WeaponAnimControlNames.Add("WalkBackwards_Override" + i, "RunBackwards");
        }
    }
}
