/*
 * Runs one effect state on this entity and returns how many times its work was applied. When the
 * state and its VFX data are active, the method handles chain activation or deactivation, checks
 * the conditional, may run a registered modifier handler, and then sends ProcessEffectWork to the
 * controller that matches the affector. Area effects walk m_AreaTargetList and borrow the shared
 * m_Target and m_TargetModuleController fields for each target, then clear them. While effect work
 * runs, m_Active is set to false and then set back to true.
 */
using UnityEngine;
using System.Collections.Generic;
using Logging;


/* ************************************************************ */
/// Main code for handling Modular Ability Systems-like effects on an entity existing in the world
public partial class ModuleController : MonoBehaviour
{
     //***************************
     // Process Effect
     private int ProcessEffect( ModuleEffectState effectState )
     {
          // Counts applications for the caller. The area loop adds the capped target count even
          // when some entries are skipped.
          int effectsApplied = 0;

          if ( DebugMediumOrHigher() )
          {
               // Adds the view ID to the log line only when a network view is attached; otherwise
               // the same line is logged without it.
               if ( uLink.NetworkView.Get(gameObject) != null )
               {
                    Logger.Info( GameLog.MODULES, "ModuleControllerClient ProcessEffect: " + (WelreLia.Ability_Effects)effectState.m_ModuleGuid + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject + " Time: " + Time.time + " Active: " + effectState.m_Active + " m_CurrentStackSize: " + effectState.m_CurrentStackSize + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex + " m_InternalIndex: " + effectState.m_InternalIndex );
               }
               else
               {
                    Logger.Info( GameLog.MODULES, "ModuleControllerClient ProcessEffect: " + (WelreLia.Ability_Effects)effectState.m_ModuleGuid + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject + " Time: " + Time.time + " Active: " + effectState.m_Active + " m_CurrentStackSize: " + effectState.m_CurrentStackSize + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex + " m_InternalIndex: " + effectState.m_InternalIndex );               
               }
               
          }
          
          // Both flags must be set for the full pass. An active chain effect whose VFX data is
          // inactive is still handled by the branches at the end, but nothing else runs and 0 is
          // returned.
          if ( effectState.m_Active && effectState.m_Effect.m_VFXCategoryData.m_Active )
          {
               if ( effectState.m_Effect.m_EffectName == ModuleEffect.EffectName.ChainEffects_Activate )
               {
                    HandleActivateChainedEffect( effectState );
               }
               else if ( effectState.m_Effect.m_EffectName == ModuleEffect.EffectName.ChainEffects_Deactivate )
               {
                    HandleDeactivateChainedEffect( effectState );
               }

               // Kept because the area loop uses the same flag to decide whether to check the
               // conditional again for each target.
               bool conditionalRequiredForEachTarget = ConditionalRequiredForEachAreaTarget( effectState );

               // An area affector that needs a check per target skips this single check, because
               // each target is checked inside the loop.
               if ( effectState.m_Effect.m_Affector != ModuleEffect.Affector.Area || conditionalRequiredForEachTarget == false )
               {// no area effect or no per target pass?
                    //check conditional...must be done before area handling to maintain conditional's semantics
                    if ( PassConditional( effectState ) == false )
                    {
                         // Cleanup runs only when the check goes from passed to failed. Later
                         // failures just return without removing anything again.
                         if ( effectState.m_ConditionalCheckPassed == true )
                         {
                              // Remove VFX that was deactivated conditional check changes
                              effectState.m_ConditionalCheckPassed = false;
                              RemoveFromOrientList( effectState ); // moving out of "cone of effect", no more rotation until back in range
                              RemoveForDurationVFX( effectState, false );
                              // Tint removal is skipped when this controller is itself an area.
                              if ( m_IsArea == false )
                              {
                                   RemoveOverrideMaterialShaderTint( effectState );
                              }
                         }

                         if ( DebugDetailed() )
                         {
                              Logger.Info( GameLog.MODULES, "ModuleControllerClient ProcessEffect failed to pass conditional" );
                         }
                         // Returns 0 here, because nothing has been applied yet.
                         return effectsApplied; //early out
                    }
                    else if ( effectState.m_Effect.m_ConditionalCategoryData.m_Active && effectState.m_ConditionalCheckPassed == true && effectState.m_Effect.m_ConditionalCategoryData.m_RepeatCheckTick != 0 )
                    {
                         //if we have HTs but they cannot be used (ST or R needed), just return here...it's manually processed in the tick method            
                         return effectsApplied; //return from a "passing" effect where conditional has already passed...should only happen for HTs that have non-empty ST/R stacks               
                    }
                    else
                    {
                         // Recording the pass lets a later failure trigger the cleanup above. It
                         // also makes later calls return early when a repeat check tick is set.
                         effectState.m_ConditionalCheckPassed = true;
                    }
               }

               // gather data
               if ( effectState.m_Effect.m_VFXCategoryData.m_UseSeverityToModifyTimeline == true )
               {
                    if ( effectState.m_Effect.m_EffectModifierCategoryData.m_Active )
                    {
                         // A modifier type with no registered handler is skipped without any
                         // error.
                         if ( m_EffectModifierHandlers.ContainsKey( effectState.m_Effect.m_EffectModifierCategoryData.m_Type ) )
                         {
                              m_EffectModifierHandlers[ effectState.m_Effect.m_EffectModifierCategoryData.m_Type ].Invoke( effectState );
                         }
                    }
               }
               
               // Process area effects specially
               effectState.m_Active = false; // offset processing later
               
               // Area effects are counted only in this branch. If neither condition below holds,
               // nothing is applied and 0 is returned.
               if ( effectState.m_Effect.m_Affector == ModuleEffect.Affector.Area )
               {
                    if ( m_IsArea || effectState.m_OriginalDuration == 0 )
                    {// if the area effect has a duration, only push it out once
                         // Only a target anchor spreads the effect over the target list. Any other
                         // anchor runs the work once on this controller.
                         if ( effectState.m_Effect.m_VFXCategoryData.m_Anchor == ModuleEffect.Affector.Target )
                         {
                              // The self-removal, the cap and the loop below all work on
                              // m_AreaTargetList after this call.
                              CalculateAreaTargetList( effectState );
                              
                              bool includeSource = effectState.m_Effect.m_AreaCategoryData.m_IncludeSource;
                              // Selecting the source always includes it, even when the
                              // include-source flag is false.
                              if ( effectState.m_Effect.m_AreaCategoryData.m_TargetSelection == ModuleEffect.AreaCategory.TargetSelection.Source )
                              {
                                    includeSource = true; // allow self for "self-area effects"
                              }
                              
                              if ( includeSource == false )
                              {
                                    // remove ourself from the targeting list
                                    if ( m_IsArea )
                                    {
                                         // An area controller removes both the effect's source and
                                         // its own area source. Any other controller removes only
                                         // the effect's user.
                                         if ( m_AreaTargetList.Contains(effectState.m_Source) )
                                         {
                                              m_AreaTargetList.Remove(effectState.m_Source);
                                         }
                                         if ( m_AreaTargetList.Contains(m_AreaSource) )
                                         {
                                              m_AreaTargetList.Remove(m_AreaSource);
                                         }
                                    }
                                    else
                                    {
                                         if ( m_AreaTargetList.Contains(effectState.m_User) )
                                         {
                                              m_AreaTargetList.Remove(effectState.m_User);
                                         }
                                    }
                              }
                              
                              // The cap is picked by m_SpecialIndex and rounded down, so 2.7 gives
                              // 2.
                              int maxTargets = Mathf.FloorToInt(effectState.m_Effect.m_AreaCategoryData.m_MaxTargets[effectState.m_SpecialIndex]);
                              int numTargets = m_AreaTargetList.Count;
                              // Zero or a negative value leaves the count uncapped. For example, 5
                              // targets with a cap of 3 gives 3, so only the first 3 entries are
                              // processed.
                              if ( maxTargets > 0 && numTargets > maxTargets )
                              {// 0 means unlimited targets allowed
                                   numTargets = maxTargets;
                              }

                              for ( int i = 0; i < numTargets; i++ ) // number of effects applied. May be zero
                              {
                                   // get the controller
                                   ModuleController moduleController = m_AreaTargetList[i].GetComponent<ModuleController>();
                                   // An entry with no ModuleController is skipped, but it still
                                   // counts toward numTargets.
                                   if ( moduleController != null )
                                   {
                                        // Set before the conditional check so that the check and
                                        // ProcessEffectWork both see the current target.
                                        m_Target = m_AreaTargetList[i];
                                        m_TargetModuleController = moduleController;
                                        // When no check per target is needed, the single check
                                        // above already passed. Otherwise each target must pass on
                                        // its own, and a target that fails is still counted.
                                        if ( conditionalRequiredForEachTarget == false || PassConditional( effectState ) )
                                        { // ADV effect associated with HT...need to have it's own conditional for each target...this is the reaon it loops
                                             ProcessEffectWork( effectState );
                                        }
                                   }
                              }
                              //modifications have been made inside the loop...would like to avoid setting them to null inside the loop
                              m_Target = null;
                              // Both fields are cleared rather than restored, so any target held
                              // before the loop is lost after it.
                              m_TargetModuleController = null;
                              effectsApplied += numTargets;
                         }
                         else // play it as a non-area
                         {
                              // Runs on this controller as a single application.
                              ProcessEffectWork( effectState );
                              ++effectsApplied;
                         }
                    }
               }
               else if ( effectState.m_Effect.m_Affector == ModuleEffect.Affector.Target )
               {
                    // Needs both the target and its controller. If either is missing, nothing is
                    // applied and nothing is counted.
                    if ( m_Target != null && m_TargetModuleController != null )
                    {
                         // Runs on the target's controller, not on this one.
                         m_TargetModuleController.ProcessEffectWork( effectState );
                         ++effectsApplied;
                    }
               }
               else if ( effectState.m_Effect.m_Affector == ModuleEffect.Affector.User )
               {
                    // Applies the effect to this controller's own entity.
                    ProcessEffectWork( effectState );
                    ++effectsApplied;
               }
               else if ( effectState.m_Effect.m_Affector == ModuleEffect.Affector.Source )
               {
                    if ( effectState.m_Source != null && effectState.m_SourceModuleController != null )
                    {
                         // Runs on the controller stored in the effect state, not on this
                         // controller.
                         effectState.m_SourceModuleController.ProcessEffectWork( effectState );
                         ++effectsApplied;
                    }
               }
               else if ( effectState.m_Effect.m_Affector == ModuleEffect.Affector.Attacker )
               {// handle reverse applications like THs
                    // Needs both the attacker and its controller, so the work runs on the
                    // attacker's side.
                    if ( m_Attacker != null && m_AttackerModuleController != null )
                    {
                         m_AttackerModuleController.ProcessEffectWork( effectState );
                         ++effectsApplied;
                    }
               }
               else
               {
                    // Any other affector value falls back to this controller.
                    ProcessEffectWork( effectState );
                    ++effectsApplied;
               }
               // Turned back on only after the work returns. An exception thrown in
               // ProcessEffectWork would leave it false.
               effectState.m_Active = true; // reset to active
          }
          else if ( effectState.m_Active && effectState.m_Effect.m_EffectName == ModuleEffect.EffectName.ChainEffects_Activate )
          {
               // Reached only when the VFX data is inactive. The chain is still handled, and 0 is
               // returned.
               HandleActivateChainedEffect( effectState );
          }
          else if ( effectState.m_Active && effectState.m_Effect.m_EffectName == ModuleEffect.EffectName.ChainEffects_Deactivate )
          {
               HandleDeactivateChainedEffect( effectState );
          }


          // Returns 0 when the state is inactive, or when no branch applied anything.
          return effectsApplied;
          
     }
}
