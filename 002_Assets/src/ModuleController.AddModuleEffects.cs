/*
 * Adds the effects of one module to this entity: it decides by seeded chance which groups and
 * effects apply, builds a ModuleEffectState for each one kept, and then either spawns an area
 * object for it or stores and starts it. Before the group loop, a list of random values is drawn
 * from a caller-supplied seed. While effects are added, the source's controller has its target
 * switched to this entity, and it is switched back after the loop. Within each group, states are
 * first appended to m_Effects and then initiated as a batch, unless they are chained. Afterwards
 * the HUD is told about hitmarks and resisted effects, an added-event is dispatched and the
 * source's activation VFX fires.
 */
using System.Collections.Generic;
using UnityEngine;
using Logger = Logging.Logger;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;
/**
 * ModuleController controls and activates module effects, it handles the replication of effects and all the data needed to deal with them
 **/
public partial class ModuleController : MonoBehaviour {
    /**
     * ------------------------------------------------------
     * BEGIN AddModuleEffects
     * ------------------------------------------------------
     * This is the main method that activates a module's component effects
     * 
     * A seeded list of random values decides, per module, group and effect, whether
     * the chance to apply is met. Groups and effects the entity is immune to are
     * counted as resisted, effects that fail the stacking rules are skipped.
     * 
     * Area effects with a duration create a DefaultAreaEffect at the position given
     * by their anchor, the other effects are added to m_Effects and initiated unless
     * they are chained.
     * 
     * When effects were resisted the HUD is told so that the player can see
     * that their effects were not triggered
     * ------------------------------------------------------
     **/
    /**
     * @brief The main entry point for a module associated with the specified uid, the modules component effects are activated and relevant handles are set up
     * @param moduleUid The module UID
     * @param sourceId The network viewID of the source of the effects
     * @param botId The bot uid whose weapon data is used to determine the weapon type, 0 when there is none
     * @param weaponIndex The weapon data index of the bot, -1 when there is none
     * @param specialIndex The index used to select chance to apply, duration and stack amount values
     * @param specialAttack Whether the effects come from a special attack
     * @param chargeFactor The projectile charge factor
     * @param impactPosition The impact position, used when useImpactPosition is true
     * @param useImpactPosition If true the impact position is used, otherwise the position of this entity
     * @param criticalMultiplier The critical impact multiplier
     * @param randomSeed The random seed, a new one is generated when 0
     * @param disableSpawnEntity Turns off direct spawning of entities
     * @param overrideDamage The damage override chain connected to the effects, usually null
     * @param areaPositions The positions of the areas to be created, when missing a position is calculated
     * @return The number of effects added, as reported by area setup and effect initiation
     * ------------------------------------------------------
     **/
    public int AddModuleEffects(int moduleUid, NetworkViewID sourceId, WelreLia.Bot botId, int weaponIndex, int specialIndex, bool specialAttack, float chargeFactor, Vector3 impactPosition, bool useImpactPosition = false, float criticalMultiplier = 1f, int randomSeed = 0, bool disableSpawnEntity = false, DamageOverrideChain overrideDamage = null, List<Vector3> areaPositions = null) {
        // Runs the lazy initialisation when the controller was not initialised before this call;
        // everything below assumes it has run.
        if (!m_Initialised) {
            Initialise();
        }
        // The two log lines differ only in whether a viewID is printed, so an entity without a
        // NetworkView can still log.
        if (DebugBasicOrHigher()) {
            if (NetworkView.Get(gameObject) != null) {
                Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects: " + (WelreLia.Ability_Effects)moduleUid + "(0x" + moduleUid.ToString("X") + "). ViewID: " + NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " SourceID: " + sourceId.ToString() + " nSpecialIndex: " + specialIndex.ToString() + " ImpactPosition: " + impactPosition.ToString() + " UseImpactPosition: " + useImpactPosition.ToString() + " RandomSeed: " + randomSeed.ToString() + " bDisableSpawnEntity: " + disableSpawnEntity.ToString());
            } else {
                Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects: " + (WelreLia.Ability_Effects)moduleUid + "(0x" + moduleUid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " SourceID: " + sourceId.ToString() + " nSpecialIndex: " + specialIndex.ToString() + " ImpactPosition: " + impactPosition.ToString() + " UseImpactPosition: " + useImpactPosition.ToString() + " RandomSeed: " + randomSeed.ToString() + " bDisableSpawnEntity: " + disableSpawnEntity.ToString());
            }
        }
        // An unknown uid ends the call with 0 before anything is changed, including the global
        // random seed.
        ModuleData module = ModuleManager.GetModule(moduleUid);
        if (module == null) {
            Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffects failed to find module for uid: " + moduleUid.ToString("X") + " SourceID: " + sourceId.ToString() + " nSpecialIndex: " + specialIndex.ToString());
            return 0;
        }
        // A seed of 0 means the caller gave none. Random.Range with int bounds excludes the upper
        // bound, so the generated seed is 1 to 254 and never 0 again.
        if (randomSeed == 0) {
            randomSeed = Random.Range(1, 255);
            if (DebugMediumOrHigher()) {
                Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects generated RandomSeed: " + randomSeed.ToString());
            }
        }
        // The global UnityEngine.Random state is saved and then reseeded, so the same seed and
        // module always give the same list and therefore the same accept or reject decisions. The
        // saved seed is restored on every path from here on, at the failed source lookup and right
        // after the list is used up.
        int previousSeed = Random.seed;
        Random.seed = randomSeed;
        // One value is drawn per counted effect plus one. Random.Range with float bounds includes
        // its maximum, so the values lie in 0 to 0.999 and a chance to apply of 1 always passes.
        int randomCount = GetNumEffectsInModule(module) + 1;
        List<float> randomList = new List<float>();
        for (int t = 0; t < randomCount; t++) {
            randomList.Add(Random.Range(0.0f, 0.999f));
            if (DebugDetailed()) {
                Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects - randomList[" + t.ToString() + "] added: " + randomList[t].ToString());
            }
        }
        // The source lookup happens after the list is built. A missing source restores the seed
        // and adds nothing.
        NetworkView sourceView = NetworkView.Find(sourceId);
        if (sourceView == null) {
            Logger.Warning(GameLog.MODULES, "ModuleController AddModuleEffects failed to find view for SourceID: " + sourceId.ToString());
            Random.seed = previousSeed;
            return 0;
        }
        GameObject source = sourceView.gameObject;
        // The source controller may be null; every later use tests it first.
        ModuleController sourceModuleController = sourceView.gameObject.GetComponent<ModuleController>();
        // The list already holds every value this call needs, so the normal random sequence is put
        // back before any other code runs.
        Random.seed = previousSeed;
        int randomIndex = 0;
        // The module check reads randomList[0] and does not advance randomIndex. For example, with
        // randomList[0] = 0.42 a module chance of 0.4 rejects the whole call with 0, while a
        // chance of 0.5 lets it through.
        if (randomList[randomIndex] > module.m_ChanceToApply[specialIndex]) {
            if (DebugMediumOrHigher()) {
                Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects - module ChanceToApply was: " + module.m_ChanceToApply[specialIndex].ToString() + " our value was: " + randomList[randomIndex].ToString() + " module being rejected.");
            }
            return 0;
        }
        // The source's controller targets this entity while effects are added. The same three
        // conditions guard RestoreTargetFromBackup after the loop, and no return lies between
        // them, so each override is undone. This entity's NetworkView is required because its
        // viewID is the new target.
        if (source != gameObject && sourceModuleController && NetworkView.Get(gameObject)) {
            sourceModuleController.BackupAndOverrideTarget(NetworkView.Get(gameObject).viewID);
        }
        // This controller is stored in each state as its user-side controller.
        ModuleController userModuleController = gameObject.GetComponent<ModuleController>();
        // The independent index is taken once per call. Every Independent-stack effect added here
        // carries the same value, and all other stack types store 0.
        int independentIndex = GetNextIndependentIndex();
        // addedCount sums the counts returned by SetupAsArea and InitiateEffect. resistedCount
        // counts groups and effects rejected by immunity, but not those rejected by chance or by
        // stacking.
        int addedCount = 0;
        int resistedCount = 0;
        ModuleEffectGroup group;
        ModuleEffect effect;
        for (int groupIndex = 0; groupIndex < module.m_ModuleEffects.Count; groupIndex++) {
            group = module.m_ModuleEffects[groupIndex];
            // A group compares the current list value. Rejection consumes one value, a pass does
            // not. Trace: with randomList starting [0.3, 0.8, 0.1], a group with chance 1 passes
            // on 0.3, the same value the module check used, and its first effect is also compared
            // with 0.3.
            if (randomList[randomIndex] > group.m_ChanceToApply[specialIndex]) {
                if (DebugMediumOrHigher()) {
                    Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects - nGroup: " + groupIndex.ToString() + " ChanceToApply was: " + group.m_ChanceToApply[specialIndex].ToString() + " our value was: " + randomList[randomIndex].ToString() + " group being rejected.");
                }
                randomIndex++;
                continue;
            }
            // An immune group counts as resisted without advancing randomIndex, so the next group
            // is compared with the same value.
            if (CheckImmunity(group.m_Tags)) {
                if (DebugMediumOrHigher()) {
                    Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects - nGroup: " + groupIndex.ToString() + " CheckImmunity returned true, group being rejected.");
                }
                resistedCount++;
                continue;
            }
            // ProcessRemoveList runs before the hitmark baseline is counted and before
            // firstNewEffect is captured, so both reflect m_Effects after it.
            ProcessRemoveList();
            int hitmarksBefore = 0;
            // The baseline is counted only for groups with a hitmark; it is compared after
            // initiation to see whether this group added any.
            if (group.m_Hitmark != ModuleEffectGroup.ModuleHitmark.None) {
                hitmarksBefore = CountHitmarksPresentInEffects(group.m_Hitmark);
            }
            // areaPositionIndex restarts at 0 for every group, so each group reads areaPositions
            // from its first entry. It advances only when an entry is actually consumed.
            int areaPositionIndex = 0;
            // States appended from here on belong to this group; the initiation loop below walks
            // only from this index to the end.
            int firstNewEffect = m_Effects.Count;
            ModuleEffectState state;
            for (int effectIndex = 0; effectIndex < group.m_Effects.Count; effectIndex++) {
                effect = group.m_Effects[effectIndex];
                // Every effect that reaches this check consumes one list value, whether it is
                // rejected here or passes and advances the index in the next step.
                if (randomList[randomIndex] > effect.m_ChanceToApply[specialIndex]) {
                    if (DebugMediumOrHigher()) {
                        Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " ChanceToApply was: " + effect.m_ChanceToApply[specialIndex].ToString() + " our value was: " + randomList[randomIndex].ToString() + " effect being rejected.");
                    }
                    randomIndex++;
                    continue;
                }
                randomIndex++;
                // Immunity by the single tag or by the tag set counts as resisted. The list value
                // is already consumed.
                if (IsImmune(effect.m_Tag) || CheckImmunity(effect.m_Tags)) {
                    if (DebugMediumOrHigher()) {
                        Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " CheckImmunity returned true, effect being rejected.");
                    }
                    resistedCount++;
                    continue;
                }
                // The stacking check runs before the zero defaults for m_MaxStackSize and
                // m_StackAmount are written below, so it sees those values as configured. A
                // failure is skipped without counting as resisted.
                if (!CheckStackingStatus(moduleUid, specialIndex, groupIndex, effectIndex, effect, source)) {
                    if (DebugMediumOrHigher()) {
                        Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " CheckStackingStatus returned false, effect being rejected.");
                    }
                    continue;
                }
                state = new ModuleEffectState();
                state.m_Active = true;
                state.m_DisableSpawnEntity = disableSpawnEntity;
                state.m_InternalIndex = effectIndex;
                state.m_InternalGroupIndex = groupIndex;
                state.m_InternalIndepenentIndex = 0;
                // Only Independent effects carry this call's shared index; others keep 0.
                if (effect.m_StackType == ModuleEffect.StackType.Independent) {
                    state.m_InternalIndepenentIndex = independentIndex;
                }
                state.m_BotID = botId;
                state.m_SpecialIndex = specialIndex;
                state.m_SpecialAttack = specialAttack;
                state.m_WeaponIndex = weaponIndex;
                state.m_ChargeFactor = chargeFactor;
                state.m_CriticalMultiplier = criticalMultiplier;
                state.m_VehicleDamageMultiplier = module.m_VehicleDamageMultiplier;
                state.m_OverrideDamage = overrideDamage;
                WeaponData weaponData = null;
                // Weapon data is found only when a bot id is given, the index is not -1, the bot
                // item exists and the index is within its weapon array; otherwise it stays null.
                if (botId != 0 && weaponIndex != -1) {
                    BotData botData = GameItemDatabase.GetItem((int)botId) as BotData;
                    if (botData != null && botData.m_WeaponData != null && weaponIndex < botData.m_WeaponData.Length) {
                        weaponData = botData.m_WeaponData[weaponIndex];
                    }
                }
                // This is a Unity object truth test. Without weapon data, m_WeaponTag and
                // m_WeaponType are not set here. Melee, Saw and DualWieldMelee map to Melee,
                // Projectile, Beam and SniperRifle map to Ranged, and any other weapon type maps
                // to All.
                if (weaponData) {
                    state.m_WeaponTag = weaponData.m_Tag;
                    switch (weaponData.m_WeaponType) {
                    case WeaponType.Melee:
                    case WeaponType.Saw:
                    case WeaponType.DualWieldMelee:
                        state.m_WeaponType = ModuleEffect.WeaponType.Melee;
                        break;
                    case WeaponType.Projectile:
                    case WeaponType.Beam:
                    case WeaponType.SniperRifle:
                        state.m_WeaponType = ModuleEffect.WeaponType.Ranged;
                        break;
                    default:
                        state.m_WeaponType = ModuleEffect.WeaponType.All;
                        break;
                    }
                }
                state.m_Effect = effect;
                state.m_Group = group;
                state.m_GroupName = group.m_GroupName;
                state.m_ModuleGuid = moduleUid;
                // Duration is chosen by specialIndex. Remaining and original start out equal, and
                // the original value decides below whether an area is created.
                state.m_RemainingDuration = effect.m_Duration[state.m_SpecialIndex];
                state.m_OriginalDuration = effect.m_Duration[state.m_SpecialIndex];
                state.m_DurationCannotBeModified = effect.m_DurationCannotBeModified;
                // The tick counter starts at the full tick rate.
                state.m_CurrentTick = effect.m_TickRate;
                state.m_ConditionalCheckTimer = 0;
                state.m_ConditionalCheckPassed = false;
                state.m_ModifierCheckTimer = 0;
                state.m_Severity = 1;
                if (useImpactPosition) {
                    state.m_ImpactPosition = impactPosition;
                } else {
                    state.m_ImpactPosition = gameObject.transform.position;
                }
                // The point is raised by one unit, so an impact at (10, 0, 5) is stored as (10, 1,
                // 5). The WorldPointAtImpact fallback starts from this raised point.
                state.m_ImpactPosition += Vector3.up * 1.0f;
                // A zero maximum becomes 5. Only Stack types log an error, because other types get
                // a stack size of 1 below regardless.
                if (effect.m_MaxStackSize == 0) {
                    effect.m_MaxStackSize = 5;
                    if (effect.m_StackType == ModuleEffect.StackType.Stack) {
                        Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffects: " + (WelreLia.Ability_Effects)moduleUid + "(0x" + moduleUid.ToString("X") + " m_MaxStackSize is 0 and type is stacking this is bad");
                    }
                }
                // m_StackAmount is an array, so this write replaces the zero in the effect's own
                // array and later calls read 1. Only indices 0 and 1 get this default.
                if (effect.m_StackAmount[0] == 0) {
                    effect.m_StackAmount[0] = 1.0f;
                    if (effect.m_StackType == ModuleEffect.StackType.Stack) {
                        Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffects: " + (WelreLia.Ability_Effects)moduleUid + "(0x" + moduleUid.ToString("X") + " m_StackAmount[0] is 0 and type is stacking this is bad");
                    }
                }
                if (effect.m_StackAmount[1] == 0) {
                    effect.m_StackAmount[1] = 1.0f;
                    if (effect.m_StackType == ModuleEffect.StackType.Stack) {
                        Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffects: " + (WelreLia.Ability_Effects)moduleUid + "(0x" + moduleUid.ToString("X") + " m_StackAmount[1] is 0 and type is stacking this is bad");
                    }
                }
                if (effect.m_StackType == ModuleEffect.StackType.Stack) {
                    // The 0.1 keeps a stored value just below a whole number from truncating down.
                    // For example, 2.9999 becomes 3.0999 and then 3, and 2.95 becomes 3. The
                    // result is capped by the maximum, so an amount of 7 with a maximum of 5 gives
                    // 5.
                    state.m_CurrentStackSize = Mathf.Min((int)(effect.m_StackAmount[state.m_SpecialIndex] + 0.1f), effect.m_MaxStackSize);
                } else {
                    state.m_CurrentStackSize = 1;
                }
                // The removal size starts equal to the current size; a failed initiation copies
                // the current size here again before zeroing it.
                state.m_StackSizeOnRemoval = state.m_CurrentStackSize;
                state.m_StackSourceDependent = effect.m_StackSourceDependent;
                state.m_Source = source;
                state.m_SourceModuleController = sourceModuleController;
                // The source damage stat starts at 1.
                state.m_SourceDamageStat = 1f;
                state.m_User = gameObject;
                state.m_UserModuleController = userModuleController;
                if (DebugDetailed()) {
                    Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects adding - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " m_RemainingDuration: " + state.m_RemainingDuration.ToString() + " m_CurrentStackSize: " + state.m_CurrentStackSize.ToString());
                }
                // Only an Area effect with a positive duration spawns an area object, and that
                // state never enters m_Effects because of the continue after the switch. An Area
                // effect with zero duration falls to the else branch and is stored like any other
                // effect.
                if (state.m_OriginalDuration > 0.0f && effect.m_Affector == ModuleEffect.Affector.Area) {
                    if (DebugMediumOrHigher()) {
                        Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects creating area - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " Anchor: " + effect.m_Anchor.ToString());
                    }
                    // Each anchor starts from its own position, takes the next areaPositions entry
                    // when there is one, and otherwise computes a fallback. Anchor values outside
                    // these five cases create nothing.
                    switch (effect.m_Anchor) {
                    case ModuleEffect.Anchor.Target: {
                        // Without a target the effect is dropped: no area, no stored state and no
                        // resisted count.
                        if (m_Target != null) {
                            bool useFallback = false;
                            Vector3 areaPosition = Vector3.zero;
                            // A missing entry is logged as an error and the fallback position is
                            // computed instead.
                            if (areaPositions == null || areaPositions.Count <= areaPositionIndex) {
                                useFallback = true;
                                Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffects no areaPosition entry and trying to add area. ModuleUid: " + (WelreLia.Ability_Effects)moduleUid + " (0x" + moduleUid.ToString("X") + ") m_InternalIndex: " + state.m_InternalIndex.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString());
                            } else {
                                areaPosition = areaPositions[areaPositionIndex];
                                areaPositionIndex++;
                            }
                            if (useFallback) {
                                // The fallback starts at the target. With a target controller, its
                                // aim rotates world forward and right. Without one, identity is
                                // used, so the target's own forward and right apply. For example,
                                // an offset of (1, 0, 2) then moves 2 along the target's forward
                                // and 1 along its right. Height always uses the target's up.
                                areaPosition = m_Target.transform.position;
                                if (state.m_Effect.m_AreaCategoryData.m_Offset != Vector3.zero) {
                                    if (state.m_Effect.m_AreaCategoryData.m_OffsetType == ModuleEffect.AreaCategory.OffsetType.Relative) {
                                        Quaternion aim = Quaternion.identity;
                                        if (m_TargetModuleController) {
                                            aim = m_TargetModuleController.GetAimAdjust();
                                            areaPosition += (aim * Vector3.forward) * state.m_Effect.m_AreaCategoryData.m_Offset.z;
                                            areaPosition += m_Target.transform.up * state.m_Effect.m_AreaCategoryData.m_Offset.y;
                                            areaPosition += (aim * Vector3.right) * state.m_Effect.m_AreaCategoryData.m_Offset.x;
                                        } else {
                                            areaPosition += (aim * m_Target.transform.forward) * state.m_Effect.m_AreaCategoryData.m_Offset.z;
                                            areaPosition += m_Target.transform.up * state.m_Effect.m_AreaCategoryData.m_Offset.y;
                                            areaPosition += (aim * m_Target.transform.right) * state.m_Effect.m_AreaCategoryData.m_Offset.x;
                                        }
                                    } else {
                                        areaPosition += state.m_Effect.m_AreaCategoryData.m_Offset;
                                    }
                                    // Height adjustment and the raycast run only when the offset
                                    // is nonzero. If the height was adjusted and raycasts are
                                    // allowed, a ray from the target's centre towards the
                                    // candidate, exactly as long as the distance, pulls the area
                                    // back to the first hit between them.
                                    Faction faction = FactionProvider.GetFaction(source, true);
                                    bool adjusted = AdjustPositionHeightForTerrainAndObjects(state.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment, faction, ref areaPosition);
                                    if (adjusted && !state.m_Effect.m_AreaCategoryData.m_NoRaycastFromBotForOffset) {
                                        RaycastHit hit;
                                        Vector3 toArea = areaPosition - GetCenterPosition(m_Target);
                                        Ray ray = new Ray(GetCenterPosition(m_Target), toArea.normalized);
                                        bool hitFound = RaycastUtils.RaycastAllIgnoreFaction(ray, toArea.magnitude, faction, out hit, null, -1.0f, true, false);
                                        if (hitFound) {
                                            areaPosition = hit.point;
                                        }
                                    }
                                }
                            }
                            // The area prefab is spawned upright at the chosen point and tracked
                            // in m_AssociatedAreas. Its own controller receives the state and
                            // m_Target as the anchor object, and its reported count is added.
                            state.m_Area = Object.Instantiate(Resources.Load("DefaultAreaEffect"), areaPosition, Vector3Extensions.AlignToDir(Vector3.up)) as GameObject;
                            if (state.m_Area) {
                                if (DebugDetailed()) {
                                    Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects created area - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " Anchor: " + effect.m_Anchor.ToString() + " At: " + m_Target.transform.position.ToString());
                                }
                                m_AssociatedAreas.Add(state.m_Area);
                                state.m_AreaModuleController = state.m_Area.GetComponent<ModuleController>();
                                if (state.m_AreaModuleController) {
                                    addedCount += state.m_AreaModuleController.SetupAsArea(state, m_Target, m_DebugLevel);
                                } else {
                                    Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForTarget failed to get ModuleController for Area created for uid: " + moduleUid.ToString("X"));
                                }
                            } else {
                                Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForImpact failed to create DefaultAreaEffect for uid: " + moduleUid.ToString("X"));
                            }
                        } else if (DebugDetailed()) {
                            Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects tried to create area - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " Anchor: " + effect.m_Anchor.ToString() + "but m_Target is null");
                        }
                        break;
                    }
                    case ModuleEffect.Anchor.WorldPointAtImpact: {
                        // WorldPointAtImpact starts at the raised impact point.
                        Vector3 areaPosition = state.m_ImpactPosition;
                        bool useFallback = false;
                        if (areaPositions == null || areaPositions.Count <= areaPositionIndex) {
                            useFallback = true;
                            Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffects no areaPosition entry and trying to add area. ModuleUid: " + (WelreLia.Ability_Effects)moduleUid + " (0x" + moduleUid.ToString("X") + ") m_InternalIndex: " + state.m_InternalIndex.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString());
                        } else {
                            areaPosition = areaPositions[areaPositionIndex];
                            areaPositionIndex++;
                        }
                        // Relative and absolute offsets are both added unrotated here.
                        if (useFallback && state.m_Effect.m_AreaCategoryData.m_Offset != Vector3.zero) {
                            if (state.m_Effect.m_AreaCategoryData.m_OffsetType == ModuleEffect.AreaCategory.OffsetType.Relative) {
                                areaPosition += state.m_Effect.m_AreaCategoryData.m_Offset;
                            } else {
                                areaPosition += state.m_Effect.m_AreaCategoryData.m_Offset;
                            }
                            Faction faction = FactionProvider.GetFaction(source, true);
                            bool adjusted = AdjustPositionHeightForTerrainAndObjects(state.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment, faction, ref areaPosition);
                            if (adjusted && !state.m_Effect.m_AreaCategoryData.m_NoRaycastFromBotForOffset) {
                                RaycastHit hit;
                                // The ray starts 0.1 above the raised impact point and points
                                // towards the candidate. Its length is the maximum height
                                // adjustment, not the distance to the candidate.
                                Vector3 toArea = areaPosition - state.m_ImpactPosition;
                                Ray ray = new Ray(state.m_ImpactPosition + Vector3.up * 0.1f, toArea.normalized);
                                bool hitFound = RaycastUtils.RaycastAllIgnoreFaction(ray, state.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment, faction, out hit, null, -1.0f, true, false);
                                if (hitFound) {
                                    areaPosition = hit.point;
                                }
                            }
                        }
                        state.m_Area = Object.Instantiate(Resources.Load("DefaultAreaEffect"), areaPosition, Vector3Extensions.AlignToDir(Vector3.up)) as GameObject;
                        if (state.m_Area) {
                            if (DebugDetailed()) {
                                Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects created area - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " Anchor: " + effect.m_Anchor.ToString() + " At: " + areaPosition.ToString());
                            }
                            m_AssociatedAreas.Add(state.m_Area);
                            state.m_AreaModuleController = state.m_Area.GetComponent<ModuleController>();
                            if (state.m_AreaModuleController) {
                                // This anchor passes null as the anchor object to the area.
                                addedCount += state.m_AreaModuleController.SetupAsArea(state, null, m_DebugLevel);
                            } else {
                                Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForTarget failed to get ModuleController for Area created for uid: " + moduleUid.ToString("X"));
                            }
                        } else {
                            Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForImpact failed to create DefaultAreaEffect for uid: " + moduleUid.ToString("X"));
                        }
                        break;
                    }
                    case ModuleEffect.Anchor.User: {
                        // User starts at this entity's position.
                        Vector3 areaPosition = gameObject.transform.position;
                        bool useFallback = false;
                        if (areaPositions == null || areaPositions.Count <= areaPositionIndex) {
                            useFallback = true;
                            Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffects no areaPosition entry and trying to add area. ModuleUid: " + (WelreLia.Ability_Effects)moduleUid + " (0x" + moduleUid.ToString("X") + ") m_InternalIndex: " + state.m_InternalIndex.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString());
                        } else {
                            areaPosition = areaPositions[areaPositionIndex];
                            areaPositionIndex++;
                        }
                        if (useFallback && state.m_Effect.m_AreaCategoryData.m_Offset != Vector3.zero) {
                            if (state.m_Effect.m_AreaCategoryData.m_OffsetType == ModuleEffect.AreaCategory.OffsetType.Relative) {
                                // The relative offset is rotated by this entity's own aim; height
                                // uses this entity's up.
                                Quaternion aim = GetAimAdjust();
                                areaPosition += (aim * Vector3.forward) * state.m_Effect.m_AreaCategoryData.m_Offset.z;
                                areaPosition += gameObject.transform.up * state.m_Effect.m_AreaCategoryData.m_Offset.y;
                                areaPosition += (aim * Vector3.right) * state.m_Effect.m_AreaCategoryData.m_Offset.x;
                            } else {
                                areaPosition += state.m_Effect.m_AreaCategoryData.m_Offset;
                            }
                            Faction faction = FactionProvider.GetFaction(source, true);
                            bool adjusted = AdjustPositionHeightForTerrainAndObjects(state.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment, faction, ref areaPosition);
                            if (adjusted && !state.m_Effect.m_AreaCategoryData.m_NoRaycastFromBotForOffset) {
                                RaycastHit hit;
                                Vector3 toArea = areaPosition - GetCenterPosition(gameObject);
                                Ray ray = new Ray(GetCenterPosition(gameObject), toArea.normalized);
                                bool hitFound = RaycastUtils.RaycastAllIgnoreFaction(ray, toArea.magnitude, faction, out hit, null, -1.0f, true, false);
                                if (hitFound) {
                                    areaPosition = hit.point;
                                }
                            }
                        }
                        state.m_Area = Object.Instantiate(Resources.Load("DefaultAreaEffect"), areaPosition, Vector3Extensions.AlignToDir(Vector3.up)) as GameObject;
                        if (state.m_Area) {
                            if (DebugDetailed()) {
                                Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects created area - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " Anchor: " + effect.m_Anchor.ToString() + " At: " + gameObject.transform.position.ToString());
                            }
                            m_AssociatedAreas.Add(state.m_Area);
                            state.m_AreaModuleController = state.m_Area.GetComponent<ModuleController>();
                            if (state.m_AreaModuleController) {
                                // The area is anchored to this entity.
                                addedCount += state.m_AreaModuleController.SetupAsArea(state, gameObject, m_DebugLevel);
                            } else {
                                Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForTarget failed to get ModuleController for Area created for uid: " + moduleUid.ToString("X"));
                            }
                        } else {
                            Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForImpact failed to create DefaultAreaEffect for uid: " + moduleUid.ToString("X"));
                        }
                        break;
                    }
                    case ModuleEffect.Anchor.WorldPointAtUser: {
                        // WorldPointAtUser starts at this entity's position.
                        Vector3 areaPosition = gameObject.transform.position;
                        bool useFallback = false;
                        if (areaPositions == null || areaPositions.Count <= areaPositionIndex) {
                            useFallback = true;
                            Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffects no areaPosition entry and trying to add area. ModuleUid: " + (WelreLia.Ability_Effects)moduleUid + " (0x" + moduleUid.ToString("X") + ") m_InternalIndex: " + state.m_InternalIndex.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString());
                        } else {
                            areaPosition = areaPositions[areaPositionIndex];
                            areaPositionIndex++;
                        }
                        // Unlike the other anchors, height adjustment here runs for any fallback,
                        // even with a zero offset.
                        if (useFallback) {
                            if (state.m_Effect.m_AreaCategoryData.m_Offset != Vector3.zero) {
                                if (state.m_Effect.m_AreaCategoryData.m_OffsetType == ModuleEffect.AreaCategory.OffsetType.Relative) {
                                    Quaternion aim = GetAimAdjust();
                                    areaPosition += (aim * Vector3.forward) * state.m_Effect.m_AreaCategoryData.m_Offset.z;
                                    areaPosition += gameObject.transform.up * state.m_Effect.m_AreaCategoryData.m_Offset.y;
                                    areaPosition += (aim * Vector3.right) * state.m_Effect.m_AreaCategoryData.m_Offset.x;
                                } else {
                                    areaPosition += state.m_Effect.m_AreaCategoryData.m_Offset;
                                }
                            }
                            Faction faction = FactionProvider.GetFaction(source, true);
                            bool adjusted = AdjustPositionHeightForTerrainAndObjects(state.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment, faction, ref areaPosition);
                            if (adjusted && !state.m_Effect.m_AreaCategoryData.m_NoRaycastFromBotForOffset) {
                                RaycastHit hit;
                                Vector3 toArea = areaPosition - GetCenterPosition(gameObject);
                                Ray ray = new Ray(GetCenterPosition(gameObject), toArea.normalized);
                                bool hitFound = false;
                                // Both casts need a positive maximum adjustment. The first runs
                                // towards the candidate for the shorter of the maximum and the
                                // distance, so a maximum of 3 and a distance of 5 cast 3. It is
                                // skipped at zero distance, where the direction would be zero. The
                                // second then casts straight down.
                                if (state.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment > 0.0f) {
                                    // target position raycast first
                                    if (toArea.magnitude > 0.0f) {
                                        hitFound = RaycastUtils.RaycastAllIgnoreFaction(ray, Mathf.Min(state.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment, toArea.magnitude), faction, out hit, null, -1.0f, true, false);
                                        if (hitFound) {
                                            areaPosition = hit.point;
                                        }
                                    }
                                    // 0.5f up
                                    ray = new Ray(areaPosition + Vector3.up * 0.5f, -Vector3.up);
                                    hitFound = RaycastUtils.RaycastAllIgnoreFaction(ray, state.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment, faction, out hit, null, -1.0f, true, false);
                                    if (hitFound) {
                                        areaPosition = hit.point;
                                    }
                                }
                            }
                        }
                        state.m_Area = Object.Instantiate(Resources.Load("DefaultAreaEffect"), areaPosition, Vector3Extensions.AlignToDir(Vector3.up)) as GameObject;
                        if (state.m_Area) {
                            if (DebugDetailed()) {
                                Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects created area - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " Anchor: " + effect.m_Anchor.ToString() + " At: " + gameObject.transform.position.ToString());
                            }
                            m_AssociatedAreas.Add(state.m_Area);
                            state.m_AreaModuleController = state.m_Area.GetComponent<ModuleController>();
                            if (state.m_AreaModuleController) {
                                // This anchor passes null as the anchor object to the area.
                                addedCount += state.m_AreaModuleController.SetupAsArea(state, null, m_DebugLevel);
                            } else {
                                Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForTarget failed to get ModuleController for Area created for uid: " + moduleUid.ToString("X"));
                            }
                        } else {
                            Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForImpact failed to create DefaultAreaEffect for uid: " + moduleUid.ToString("X"));
                        }
                        break;
                    }
                    case ModuleEffect.Anchor.Source: {
                        // Source starts at the source's position; the relative offset uses the
                        // source controller's aim when it exists, otherwise the source's own
                        // forward and right.
                        Vector3 areaPosition = state.m_Source.transform.position;
                        bool useFallback = false;
                        if (areaPositions == null || areaPositions.Count <= areaPositionIndex) {
                            useFallback = true;
                            Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffects no areaPosition entry and trying to add area. ModuleUid: " + (WelreLia.Ability_Effects)moduleUid + " (0x" + moduleUid.ToString("X") + ") m_InternalIndex: " + state.m_InternalIndex.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString());
                        } else {
                            areaPosition = areaPositions[areaPositionIndex];
                            areaPositionIndex++;
                        }
                        if (useFallback && state.m_Effect.m_AreaCategoryData.m_Offset != Vector3.zero) {
                            if (state.m_Effect.m_AreaCategoryData.m_OffsetType == ModuleEffect.AreaCategory.OffsetType.Relative) {
                                Quaternion aim = Quaternion.identity;
                                if (state.m_SourceModuleController) {
                                    aim = state.m_SourceModuleController.GetAimAdjust();
                                    areaPosition += (aim * Vector3.forward) * state.m_Effect.m_AreaCategoryData.m_Offset.z;
                                    areaPosition += state.m_Source.transform.up * state.m_Effect.m_AreaCategoryData.m_Offset.y;
                                    areaPosition += (aim * Vector3.right) * state.m_Effect.m_AreaCategoryData.m_Offset.x;
                                } else {
                                    areaPosition += (aim * state.m_Source.transform.forward) * state.m_Effect.m_AreaCategoryData.m_Offset.z;
                                    areaPosition += state.m_Source.transform.up * state.m_Effect.m_AreaCategoryData.m_Offset.y;
                                    areaPosition += (aim * state.m_Source.transform.right) * state.m_Effect.m_AreaCategoryData.m_Offset.x;
                                }
                            } else {
                                areaPosition += state.m_Effect.m_AreaCategoryData.m_Offset;
                            }
                            Faction faction = FactionProvider.GetFaction(source, true);
                            bool adjusted = AdjustPositionHeightForTerrainAndObjects(state.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment, faction, ref areaPosition);
                            if (adjusted && !state.m_Effect.m_AreaCategoryData.m_NoRaycastFromBotForOffset) {
                                RaycastHit hit;
                                Vector3 toArea = areaPosition - GetCenterPosition(state.m_Source);
                                Ray ray = new Ray(GetCenterPosition(state.m_Source), toArea.normalized);
                                bool hitFound = RaycastUtils.RaycastAllIgnoreFaction(ray, toArea.magnitude, faction, out hit, null, -1.0f, true, false);
                                if (hitFound) {
                                    areaPosition = hit.point;
                                }
                            }
                        }
                        state.m_Area = Object.Instantiate(Resources.Load("DefaultAreaEffect"), areaPosition, Vector3Extensions.AlignToDir(Vector3.up)) as GameObject;
                        if (state.m_Area) {
                            if (DebugDetailed()) {
                                Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects created area - nGroup: " + groupIndex.ToString() + " effect: " + effectIndex.ToString() + " Anchor: " + effect.m_Anchor.ToString() + " At: " + state.m_Source.transform.position.ToString());
                            }
                            m_AssociatedAreas.Add(state.m_Area);
                            state.m_AreaModuleController = state.m_Area.GetComponent<ModuleController>();
                            if (state.m_AreaModuleController) {
                                // This case passes this entity, not the source, as the area's
                                // anchor object.
                                addedCount += state.m_AreaModuleController.SetupAsArea(state, gameObject, m_DebugLevel);
                            } else {
                                Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForTarget failed to get ModuleController for Area created for uid: " + moduleUid.ToString("X"));
                            }
                        } else {
                            Logger.Error(GameLog.MODULES, "ModuleController AddModuleEffectsForImpact failed to create DefaultAreaEffect for uid: " + moduleUid.ToString("X"));
                        }
                        break;
                    }
                    }
                    // This skips the else branch, so area states are tracked only through the area
                    // object.
                    continue;
                } else {
                    // With an impact position, only Area-affector or SpawnEntity effects are
                    // stored; any other effect is dropped without counting as resisted. Without
                    // one, every effect reaching here is stored.
                    if (useImpactPosition) {
                        if (effect.m_Affector == ModuleEffect.Affector.Area || effect.m_EffectName == ModuleEffect.EffectName.EntitySpawn_SpawnEntity) {
                            m_Effects.Add(state);
                            continue;
                        }
                    }
                    if (!useImpactPosition) {
                        m_Effects.Add(state);
                    }
                }
            }
            // Each state appended for this group is started here. A valid chain reference on the
            // group or the effect leaves the state stored but inactive and uninitiated, and it
            // adds nothing to the count.
            for (int crb = firstNewEffect; crb < m_Effects.Count; crb++) {
                if (WelreLia.UidUtils.IsUidValid(m_Effects[crb].m_Group.m_ChainReference) || WelreLia.UidUtils.IsUidValid(m_Effects[crb].m_Effect.m_ChainReference)) {
                    if (DebugMediumOrHigher()) {
                        if (WelreLia.UidUtils.IsUidValid(m_Effects[crb].m_Group.m_ChainReference)) {
                            Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects deactivating as effect is chained - nGroup: " + groupIndex.ToString() + " effect: " + crb.ToString() + " Group ChainRef: " + m_Effects[crb].m_Group.m_ChainReference.ToString());
                        } else {
                            Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects deactivating as effect is chained - nGroup: " + groupIndex.ToString() + " effect: " + crb.ToString() + " Effect ChainRef: " + m_Effects[crb].m_Effect.m_ChainReference.ToString());
                        }
                    }
                    m_Effects[crb].m_Active = false;
                    continue;
                }
                int initiatedCount = 0;
                // A failed initiation keeps the state in m_Effects but inactive, records its stack
                // size for removal and zeroes the current size. initiatedCount is added whether or
                // not it succeeded.
                if (!InitiateEffect(m_Effects[crb], out initiatedCount)) {
                    if (DebugDetailed()) {
                        Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects deactivating as InitiateEffect returned false - nGroup: " + groupIndex.ToString() + " effect: " + crb.ToString());
                    }
                    m_Effects[crb].m_Active = false;
                    m_Effects[crb].m_StackSizeOnRemoval = m_Effects[crb].m_CurrentStackSize;
                    m_Effects[crb].m_CurrentStackSize = 0;
                }
                addedCount += initiatedCount;
            }
            // A hitmark is sent only when this group raised the hitmark count and this controller
            // is not itself an area.
            if (group.m_Hitmark != ModuleEffectGroup.ModuleHitmark.None && hitmarksBefore < CountHitmarksPresentInEffects(group.m_Hitmark) && !m_IsArea) {
                NetworkUserClient ownerUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
                // The local owner's controller is looked up among the children of the owner's
                // network object.
                ModuleController ownerModuleController = ownerUser.networkView.gameObject.GetComponentInChildren<ModuleController>();
                if (ownerModuleController) {
                    // When the owner is the source or the target, the hitmark is sent once and
                    // continue skips the check below, so a source that is also the owner is not
                    // sent a second hitmark.
                    if (ownerModuleController.gameObject == source || ownerModuleController.gameObject == gameObject) {
                        if (m_ProxyHUDComponent) {
                            m_ProxyHUDComponent.SendCustomHitmark(group.m_Hitmark, true, gameObject);
                        }
                        continue;
                    }
                }
                // Otherwise the hitmark is sent only when this entity applied the effects to
                // itself.
                if (gameObject == source) {
                    if (m_ProxyHUDComponent) {
                        m_ProxyHUDComponent.SendCustomHitmark(group.m_Hitmark, true, gameObject);
                    }
                }
            }
        } // foreach group
        // The target override is undone under the same conditions it was applied, and the source's
        // VFX visibility state is updated with false.
        if (source != gameObject) {
            if (sourceModuleController && NetworkView.Get(gameObject)) {
                sourceModuleController.RestoreTargetFromBackup();
            }
            if (sourceModuleController) {
                sourceModuleController.UpdateVFXVisibilityState(false);
            }
        }
        if (DebugDetailed()) {
            Logger.Info(GameLog.MODULES, "ModuleController AddModuleEffects nResisted: " + resistedCount.ToString());
        }
        // If the owner is the source or the target, resisted is reported with true. Failing that,
        // when this entity is its own source, it is reported with false.
        if (resistedCount > 0) {
            NetworkUserClient ownerUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
            ModuleController ownerModuleController = ownerUser.networkView.gameObject.GetComponentInChildren<ModuleController>();
            bool ownEntityInvolved = ownerModuleController && (ownerModuleController.gameObject == source || ownerModuleController.gameObject == gameObject);
            if (ownEntityInvolved) {
                if (m_ProxyHUDComponent) {
                    m_ProxyHUDComponent.SendResisted(true);
                }
            } else if (gameObject == source) {
                if (m_ProxyHUDComponent) {
                    m_ProxyHUDComponent.SendResisted(false);
                }
            }
        }
        // The event is dispatched on every call that gets this far, even when nothing was added.
        ModuleEffectsAddedEvent addedEvent = new ModuleEffectsAddedEvent();
        EventDispatcher.instance.DispatchEvent(addedEvent, true);
        // The activation VFX plays on the source's controller, including when the source is this
        // entity.
        if (sourceModuleController) {
            sourceModuleController.FireActivationVFX(module.m_SourceActivationVFXPrefab);
        }
        // PostAddEffect runs after all groups are done and after the HUD, event and VFX steps
        // above.
        PostAddEffect(moduleUid, sourceModuleController);
        return addedCount;
    }
}
