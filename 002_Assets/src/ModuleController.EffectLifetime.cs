using System;
using System.Collections.Generic;
using UnityEngine;
using uLink;
using Logging;
using WelreLia;
using NetworkView = uLink.NetworkView;
using Logger = Logging.Logger;
using RPC = UnityEngine.RPC;

public partial class ModuleController : UnityEngine.MonoBehaviour
{
    //////////////////////////////////////////////////////////////////////////////////////////////////
    // update
    //////////////////////////////////////////////////////////////////////////////////////////////////

    // helper for updating ticks
    private bool UpdateTick( ModuleEffectState a_moduleToUpdate )
    {       
        // update the tick
        a_moduleToUpdate.m_CurrentTick -= Time.deltaTime;

        // NetworkView.Get is checked so that objects without a view still log, just without a view
        // id.
        if ( DebugDetailed() )
        {
            if ( NetworkView.Get(this.gameObject) != null )
            {            
                Logger.Info( GameLog.MODULES, "ModuleController UpdateTick: " + (Ability_Effects)a_moduleToUpdate.m_ModuleGuid + "(0x" + a_moduleToUpdate.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject + " m_CurrentTick: " + a_moduleToUpdate.m_CurrentTick + " m_TickRate: " + a_moduleToUpdate.m_Effect.m_TickRate + " m_InternalGroupIndex: " + a_moduleToUpdate.m_InternalGroupIndex + " m_InternalIndex.: " + a_moduleToUpdate.m_InternalIndex );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController UpdateTick: " + (Ability_Effects)a_moduleToUpdate.m_ModuleGuid + "(0x" + a_moduleToUpdate.m_ModuleGuid.ToString("X") + "). GameObject: " + this.gameObject + " m_CurrentTick: " + a_moduleToUpdate.m_CurrentTick + " m_TickRate: " + a_moduleToUpdate.m_Effect.m_TickRate + " m_InternalGroupIndex: " + a_moduleToUpdate.m_InternalGroupIndex + " m_InternalIndex.: " + a_moduleToUpdate.m_InternalIndex );
            }
        }
        // reset the tick and update the sync timers based on current time and end time
        if (a_moduleToUpdate.m_CurrentTick <= 0f)
        {
            // The timers are reset here, so this returns true once per elapsed tick interval, not
            // on every later frame.
            SyncTickTimers( a_moduleToUpdate );

            if ( DebugDetailed() )
            {
                Logger.Info( GameLog.MODULES, "ModuleController UpdateTick returned true" );
            }

            return true;
        }
        if ( DebugDetailed() )
        {
            Logger.Info( GameLog.MODULES, "ModuleController UpdateTick returned false" );
        }

        return false;
    }

    // helper for updating time
    private void UpdateTime( ModuleEffectState a_moduleToUpdate )
    {
        // update the time
        a_moduleToUpdate.m_RemainingDuration -= Time.deltaTime;

        if ( DebugDetailed() )
        {
            // Durations at or above this value are treated as infinite, so they are not logged
            // every frame.
            if ( a_moduleToUpdate.m_RemainingDuration < 999999f ) // 999999 is the value used for infinite duration
            {
                if ( NetworkView.Get(this.gameObject) != null )
                {   
                    Logger.Info( GameLog.MODULES, "ModuleController UpdateTime: " + (Ability_Effects)a_moduleToUpdate.m_ModuleGuid + "(0x" + a_moduleToUpdate.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject + " m_RemainingDuration: " + a_moduleToUpdate.m_RemainingDuration + " m_InternalGroupIndex: " + a_moduleToUpdate.m_InternalGroupIndex + " m_InternalIndex: " + a_moduleToUpdate.m_InternalIndex );
                }
                else
                {
                    Logger.Info( GameLog.MODULES, "ModuleController UpdateTime: " + (Ability_Effects)a_moduleToUpdate.m_ModuleGuid + "(0x" + a_moduleToUpdate.m_ModuleGuid.ToString("X") + "). GameObject: " + this.gameObject + " m_RemainingDuration: " + a_moduleToUpdate.m_RemainingDuration + " m_InternalGroupIndex: " + a_moduleToUpdate.m_InternalGroupIndex + " m_InternalIndex: " + a_moduleToUpdate.m_InternalIndex );
                }
            }
        }

        // set the effect duration to expired
        if ( a_moduleToUpdate.m_RemainingDuration <= 0f )
        {
            if ( DebugMediumOrHigher() )
            {
                Logger.Info( GameLog.MODULES, "ModuleController UpdateTime - time has run out at Time: " + Time.time + ". Deactivating" );
            }

            // The stack size is recorded before it is zeroed, so later removal handling can see
            // how many stacks were active.
            a_moduleToUpdate.m_Active = false;            
            a_moduleToUpdate.m_StackSizeOnRemoval = a_moduleToUpdate.m_CurrentStackSize;
            a_moduleToUpdate.m_CurrentStackSize = 0;
        }
    }

    // helper for updating conditional checks
    private bool UpdateConditional( ModuleEffectState a_moduleToUpdate )
    {
        // A timer of exactly 0 means no conditional check is running. Once the timer expires it is
        // resynced, so it is not left at 0 or below.
        if ( a_moduleToUpdate.m_ConditionalCheckTimer != 0f )
        {
            a_moduleToUpdate.m_ConditionalCheckTimer -= Time.deltaTime;

            if ( a_moduleToUpdate.m_ConditionalCheckTimer <= 0f )
            {
                SyncTickTimers( a_moduleToUpdate );

                return true;
            }
        }
        return false;
    }

    // setup this module attached to an area
    // areaSource is present for any areas created due to a proximity effect being triggered. this is used to obtain the ModuleController that the proximity effect was on. If no areaSource
    // is present, the area effect was attached to this physical object (it was most likely a static area that is always around).
    public int SetupAsArea( ModuleEffectState a_module, GameObject a_areaSource = null, ModuleController.DebugLevel a_debugLevel = ModuleController.DebugLevel.None )
    {
        // will return the number of effects on this area        
        int returnNumEffectsOnArea = 0;

        // The area flag, debug level and faction are set before Initialise runs.
        m_IsArea = true;
        m_DebugLevel = a_debugLevel;

        if ( a_module.m_Source )
        {
            m_AreaFaction = FactionProvider.GetFaction( a_module.m_Source, true );
        }

        // initialise defaults
        Initialise();

        // Without an area source, AimY keeps whatever value Initialise left it with.
        if ( a_areaSource )
        {
            m_AreaSource = a_areaSource;

            // now obtain the aimY angle of the ModuleController that triggered this proximity effect - this is used for cone calculation
            ModuleController controller = m_AreaSource.GetComponent<ModuleController>();

            if ( controller )
            {
                AimY = controller.AimY;
            }
        }

        // check if the module group or effect has a chain reference
        if ( ( UidUtils.IsUidValid( a_module.m_Group.m_ChainReference ) ) || ( UidUtils.IsUidValid( a_module.m_Effect.m_ChainReference ) ) )
        {
            a_module.m_Active = false;
        }

        // add the effect to our list        
        m_Effects.Add(a_module);        

        // spin thru list, chaining effects, and activating them
        for ( int i = 0; i < m_Effects.Count; i++ )
        {            
            int numEffectsOnArea = 0;

            // activate this effect
            if ( !InitiateEffect( m_Effects[i], out numEffectsOnArea ) )
            {
                m_Effects[i].m_Active = false;                
                m_Effects[i].m_StackSizeOnRemoval = m_Effects[i].m_CurrentStackSize;
                m_Effects[i].m_CurrentStackSize = 0;                
            }

            returnNumEffectsOnArea += numEffectsOnArea;
        }

        // set the debug level on the multipoint raycast
        if ( m_MultiPointRaycast )
        {
            if ( m_DebugLevel == ModuleController.DebugLevel.None )
            {
                m_MultiPointRaycast.SetDebug( false );
            }
            else
            {
                m_MultiPointRaycast.SetDebug( true );
            }
        }

        if ( DebugMediumOrHigher() )
        {
            // if we are attached to a game object, log it
            if ( a_areaSource != null )
            {
                Logger.Info( GameLog.MODULES, "ModuleController SetupAsArea: " + (Ability_Effects)a_module.m_ModuleGuid + "(0x" + a_module.m_ModuleGuid.ToString("X") + "). GameObject: " + this.gameObject + " areaAttachedTo: " + a_areaSource + " m_InternalGroupIndex: " + a_module.m_InternalGroupIndex + " m_InternalIndex: " + a_module.m_InternalIndex );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController SetupAsArea: " + (Ability_Effects)a_module.m_ModuleGuid + "(0x" + a_module.m_ModuleGuid.ToString("X") + "). GameObject: " + this.gameObject + " areaAttachedTo: null m_InternalGroupIndex: " + a_module.m_InternalGroupIndex + " m_InternalIndex: " + a_module.m_InternalIndex );
            }
        }

        return returnNumEffectsOnArea;
    }
    
    //////////////////////////////////////////////////////////////////////////////////////////////////    
    // helpers
    //////////////////////////////////////////////////////////////////////////////////////////////////    

    // helper for adding an immunity tag
    private void AddImmunityTag( string a_tag )
    {
        // Adding a tag that is already present does nothing, so existing effects are not purged a
        // second time.
        if ( !IsImmune( a_tag ) )
        {
            if ( DebugDetailed() )
            {
                if ( NetworkView.Get( this.gameObject ) != null )
                {                    
                    Logger.Info( GameLog.MODULES, "ModuleController AddImmunityTag: " + a_tag + " ViewID: " + NetworkView.Get( this.gameObject ).viewID + " GameObject: " + this.gameObject );
                }
                else
                {
                    Logger.Info( GameLog.MODULES, "ModuleController AddImmunityTag: " + a_tag + " GameObject: " + this.gameObject );
                }
            }

            // The tag is stored before the purge. Existing effects whose m_Tag matches are then
            // removed.
            m_ImmunityTags.Add( a_tag );            

            // Iterating backwards keeps the remaining indices valid across RemoveAt.
            for ( int i = m_Effects.Count - 1; i >= 0; i-- )
            {
                if ( m_Effects[i].m_Effect.m_Tag == a_tag )
                {
                    // The guid, hitmark and source controller are read before RemoveAt, because
                    // the entry is no longer reachable at index i afterwards.
                    int effectGuid = m_Effects[i].m_ModuleGuid;

                    RemoveEffect( m_Effects[i], true );

                    // save the hitmark and sourcemodulecontroller and remove the effect from our list
                    ModuleEffectGroup.ModuleHitmark hitMarkToRemove = m_Effects[i].m_Group.m_Hitmark;
                    ModuleController sourceModuleController = m_Effects[i].m_SourceModuleController;

                    m_Effects.RemoveAt( i );

                    // Hitmark handling runs only for effects whose group has a hitmark. It runs
                    // after the entry has left the list.
                    if ( hitMarkToRemove != ModuleEffectGroup.ModuleHitmark.None )
                    {
                        HandleEffectWithHitmarkRemoved( hitMarkToRemove );
                    }

                    // PostRemoveEffect runs last, with the saved guid and source, once the list no
                    // longer holds the effect.
                    PostRemoveEffect( effectGuid, sourceModuleController );                    
                }
            }
        }
    }

    // helper for removing an immunity tag
    private void RemoveImmunityTag( string a_tag )
    {
        if ( IsImmune( a_tag ) )
        {
            if ( DebugDetailed() )
            {
                if ( NetworkView.Get( this.gameObject ) != null )
                {                    
                    Logger.Info( GameLog.MODULES, "ModuleController RemoveImmunityTag: " + a_tag + " ViewID: " + NetworkView.Get( this.gameObject ).viewID + " GameObject: " + this.gameObject );
                }
                else
                {
                    Logger.Info( GameLog.MODULES, "ModuleController RemoveImmunityTag: " + a_tag + " GameObject: " + this.gameObject );
                }
            }

            // remove the tag
            m_ImmunityTags.Remove(a_tag);
        }
    }

    // remove all immunity tags
    private void RemoveAllImmunityTags()
    {
        if ( DebugDetailed() )
        {
            if ( NetworkView.Get(this.gameObject) != null )
            { 
                Logger.Info( GameLog.MODULES, "ModuleController RemoveAllImmunityTags - ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController RemoveAllImmunityTags - GameObject: " + this.gameObject );
            }
        }

        m_ImmunityTags.Clear();
    }

    // helper for checking whether we are immune or not    
    private bool CheckImmunity( string[] a_tags )
    {
        // A null or empty tag array never counts as immune.
        if ( a_tags != null && a_tags.Length > 0 )
        {
            for ( int i = 0; i < a_tags.Length; i++ )
            {
                if ( IsImmune( a_tags[i] ) )
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool IsImmune( string a_tag )
    {
        return m_ImmunityTags.Contains( a_tag );
    }

    // decrease the stack size
    public void DecreaseStackSize( ModuleEffectState a_moduleToDecrease, ref int a_numToRemove, ref int a_numDebuffsRemoved )
    {
        // Entries already at 0 or below are left alone, and neither the request nor the debuff
        // count changes for them.
        if ( a_moduleToDecrease.m_CurrentStackSize > 0 )
        {
            // removed
            int numRemoved = a_moduleToDecrease.m_CurrentStackSize;
            // The stack is reduced by the full request, even if it is smaller, so it can go
            // negative. For example, with a stack of 3 and 5 to remove, the stack becomes -2. Any
            // result of 0 or less counts as fully removed.
            a_moduleToDecrease.m_CurrentStackSize -= a_numToRemove;
            // update
            a_numToRemove = a_numToRemove - numRemoved;
            // check if this is a debuff and we've removed it
            if ( a_moduleToDecrease.m_CurrentStackSize <= 0 )
            {
                if ( a_moduleToDecrease.ContainsTag( "Debuff" ) )
                {
                    a_numDebuffsRemoved++;
                }
            }

            if ( DebugDetailed() )
            {
                if ( NetworkView.Get(this.gameObject) != null )
                {            
                    Logger.Info( GameLog.MODULES, "ModuleController DecreaseStackSize: " + (Ability_Effects)a_moduleToDecrease.m_ModuleGuid + "(0x" + a_moduleToDecrease.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject + " m_CurrentStackSize: " + a_moduleToDecrease.m_CurrentStackSize + " m_InternalGroupIndex: " + a_moduleToDecrease.m_InternalGroupIndex + " m_InternalIndex: " + a_moduleToDecrease.m_InternalIndex );
                }
                else
                {
                    Logger.Info( GameLog.MODULES, "ModuleController DecreaseStackSize: " + (Ability_Effects)a_moduleToDecrease.m_ModuleGuid + "(0x" + a_moduleToDecrease.m_ModuleGuid.ToString("X") + "). GameObject: " + this.gameObject + " m_CurrentStackSize: " + a_moduleToDecrease.m_CurrentStackSize + " m_InternalGroupIndex: " + a_moduleToDecrease.m_InternalGroupIndex + " m_InternalIndex: " + a_moduleToDecrease.m_InternalIndex );
                }
            }
        }
    }
        
    //////////////////////////////////////////////////////////////////////////////////////////////////
    // RPCs - Immunity
    //////////////////////////////////////////////////////////////////////////////////////////////////
    
    #region remove buffs/debuffs

    // remove x effects with the tag a_tagToRemove
    [RPC]
    public int RemoveEffectsWithTagRPC( string a_tagToRemove, int a_nToRemove )
    {
        // if 0 was passed in, default to a large number (this corresponds to removing all found)
        if ( a_nToRemove == 0 )
        {
            // A request of 0 means "remove all found". The large value stands in for that, and no
            // normal stack total will use it up.
            a_nToRemove = 1000000;
        }

        int numDebuffsRemoved = 0;

        if ( DebugDetailed() )
        {
            if ( NetworkView.Get(this.gameObject) != null )
            {            
                Logger.Info( GameLog.MODULES, "ModuleController RemoveEffectsWithTagRPC: " + a_tagToRemove + " ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject + " nToRemove: " + a_nToRemove );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController RemoveEffectsWithTagRPC: " + a_tagToRemove + " GameObject: " + this.gameObject + " nToRemove: " + a_nToRemove );            
            }
        }

        // remove from any area effects we may have		
        for ( int i = 0; i < m_AssociatedAreas.Count; i++ )
        {
            if ( m_AssociatedAreas[i] != null )
            {
                ModuleController controller = m_AssociatedAreas[i].GetComponent<ModuleController>();

                if ( controller )
                {
                    numDebuffsRemoved += controller.RemoveEffectsWithTagRPC( a_tagToRemove, a_nToRemove );
                }
            }		
        }

        // Group tags are tried before effect tags. A match removes stacks from every entry sharing
        // that group.
        if ( RemoveMatchingGroupTags( a_tagToRemove, ref a_nToRemove, ref numDebuffsRemoved ) )
        {
            // The method returns early once the count has reached 0 or below. Any positive value
            // falls through to the effect tag pass.
            if ( a_nToRemove <= 0 )
            {
                return numDebuffsRemoved;
            }
        }

        // spin through each buff and remove it from the buff it exists on (need to check effect for tag and group for tag)
        foreach ( ModuleEffectState moduleState in m_Effects )
        {
            foreach ( string effectTag in moduleState.m_Effect.m_Tags )
            {
                if ( effectTag == a_tagToRemove )
                {
                    if ( moduleState.m_CurrentStackSize > 0 )
                    {
                        // The effect tag pass spends from the shared count, so earlier entries in
                        // m_Effects are consumed first.
                        DecreaseStackSize( moduleState, ref a_nToRemove, ref numDebuffsRemoved );

                        // Once the count is used up, the method stops, and later entries keep
                        // their stacks.
                        if ( a_nToRemove <= 0 )
                        {
                            return numDebuffsRemoved;
                        }

                        // This stops after the first matching tag on an entry. An entry that lists
                        // the tag twice is still only decreased once per call.
                        break;
                    }
                }
            }
        }

        return numDebuffsRemoved;
    }    

    /// <summary>
    /// Returns true if any entry with stacks had a matching group tag. a_nToRemove goes down by 1
    /// for each such entry, not by the number of stacks actually removed.
    /// </summary>
    private bool RemoveMatchingGroupTags( string a_tagToRemove, ref int a_nToRemove, ref int a_numDebuffsRemoved )
    {
        if ( DebugDetailed() )
        {
            if ( NetworkView.Get(this.gameObject) != null )
            {            
                Logger.Info( GameLog.MODULES, "ModuleController RemoveMatchingGroupTags: " + a_tagToRemove + " ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject + " nToRemove: " + a_nToRemove );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController RemoveMatchingGroupTags: " + a_tagToRemove + " GameObject: " + this.gameObject + " nToRemove: " + a_nToRemove );            
            }
        }

        // check group tags
        bool result = false;
        foreach ( ModuleEffectState moduleState in m_Effects )
        {
            foreach ( string groupTag in moduleState.m_Group.m_Tags )
            {
                if ( a_tagToRemove == groupTag )
                {
                    if ( moduleState.m_CurrentStackSize > 0 )
                    {
                        // The group removal is given a copy, so the caller's count changes only by
                        // the single decrement below.
                        int numToRemove = a_nToRemove;
                        RemoveEffectsInGroup( moduleState.m_Group, numToRemove, ref a_numDebuffsRemoved );
                        // only decrease by 1, to ensure a stackable effect (with multiple effect entries), has their other stack entries still removed
                        // but then in the case of a group tag init being => 3, it decrements first by 1 as it only entries a group removal for all 3 (all 3 use decrease stack size)
                        a_nToRemove = a_nToRemove - 1;
                        result = true;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Every entry whose group is the same instance gets the same removal count. Each entry gets
    /// its own copy, so one entry's removal does not reduce what the next entry loses.
    /// </summary>
    private void RemoveEffectsInGroup( ModuleEffectGroup a_groupToRemoveFrom, int a_nToRemove, ref int a_numDebuffsRemoved )
    {
        // calling this effect on a group is only used for removing dispels etc, hence hits not checked
        // we use group so that group effects (that are stacks, remove all stacks in their group)        
        foreach ( ModuleEffectState moduleState in m_Effects )
        {
            if ( moduleState.m_Group == a_groupToRemoveFrom )
            {
                // A fresh copy for each entry means every stack entry in the group is cut by the
                // full amount.
                int numToRemove = a_nToRemove;
                DecreaseStackSize( moduleState, ref numToRemove, ref a_numDebuffsRemoved );

                if ( DebugDetailed() )
                {
                    if ( NetworkView.Get(this.gameObject) != null )
                    {            
                        Logger.Info( GameLog.MODULES, "ModuleController RemoveEffectsInGroup: " + (Ability_Effects)moduleState.m_ModuleGuid + "(0x" + moduleState.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject + " m_CurrentStackSize: " + moduleState.m_CurrentStackSize + " m_InternalGroupIndex: " + moduleState.m_InternalGroupIndex + " m_InternalIndex: " + moduleState.m_InternalIndex );
                    }
                    else
                    {
                        Logger.Info( GameLog.MODULES, "ModuleController RemoveEffectsInGroup: " + (Ability_Effects)moduleState.m_ModuleGuid + "(0x" + moduleState.m_ModuleGuid.ToString("X") + "). GameObject: " + this.gameObject + " m_CurrentStackSize: " + moduleState.m_CurrentStackSize + " m_InternalGroupIndex: " + moduleState.m_InternalGroupIndex + " m_InternalIndex: " + moduleState.m_InternalIndex );
                    }
                }
            }
        }
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////////////////////////////
    // Duration Modifierrs
    //////////////////////////////////////////////////////////////////////////////////////////////////

    private void ModifyDuration( ModuleEffectState a_moduleEffect, float a_durationModifier, float a_cap, bool a_percentage )
    {
        // The duration before the change is kept so the cap logic can compare against it and
        // restore it.
        float currentDuration = a_moduleEffect.m_RemainingDuration;

        if ( a_percentage )
        {
            // percentage, so work out the incremental
            a_moduleEffect.m_RemainingDuration += a_moduleEffect.m_RemainingDuration * ( a_durationModifier * 0.01f );
        }
        else
        {
            a_moduleEffect.m_RemainingDuration += a_durationModifier;
        }

        // not 0 so must have a cap
        if ( a_cap != 0 )
        {
            if ( currentDuration < a_moduleEffect.m_RemainingDuration )
            {
                // If the duration was under the cap, growth is clamped to the cap. For example, 10
                // seconds plus 10 with a cap of 15 gives 15.
                if ( currentDuration < a_cap )
                {
                    if ( a_moduleEffect.m_RemainingDuration > a_cap )
                    {
                        a_moduleEffect.m_RemainingDuration = a_cap;
                    }
                }
                else
                {
                    // If the duration was already at or above the cap, the increase is discarded
                    // and the old value kept. It is not lowered down to the cap.
                    a_moduleEffect.m_RemainingDuration = currentDuration;
                }
            }
        }

        if ( DebugDetailed() )
        {
            if ( NetworkView.Get(this.gameObject) != null )
            {            
                Logger.Info( GameLog.MODULES, "ModuleController ModifyDuration: fDurationModifier: " + a_durationModifier + " fCap: " + a_cap + " bPercentage: " + a_percentage + " Effect: " + (Ability_Effects)a_moduleEffect.m_ModuleGuid + "(0x" + a_moduleEffect.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject + " m_RemainingDuration: " + a_moduleEffect.m_RemainingDuration + " m_InternalGroupIndex: " + a_moduleEffect.m_InternalGroupIndex + " m_InternalIndex: " + a_moduleEffect.m_InternalIndex );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController ModifyDuration: fDurationModifier: " + a_durationModifier + " fCap: " + a_cap + " bPercentage: " + a_percentage + " Effect: " + (Ability_Effects)a_moduleEffect.m_ModuleGuid + "(0x" + a_moduleEffect.m_ModuleGuid.ToString("X") + "). GameObject: " + this.gameObject + " m_RemainingDuration: " + a_moduleEffect.m_RemainingDuration + " m_InternalGroupIndex: " + a_moduleEffect.m_InternalGroupIndex + " m_InternalIndex: " + a_moduleEffect.m_InternalIndex );
            }
        }
    }

    [RPC]
    public void EffectDurationChangeByTagRPC( string a_tag, float a_durationModifier, float a_cap, bool a_percentage )
    {
        if ( DebugDetailed() )
        {
            if ( NetworkView.Get(this.gameObject) != null )
            {            
                Logger.Info( GameLog.MODULES, "ModuleController EffectDurationChangeByTagRPC: " + a_tag + " fDurationModifier: " + a_durationModifier + " fCap: " + a_cap + " bPercentage: " + a_percentage + " ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController EffectDurationChangeByTagRPC: " + a_tag + " fDurationModifier: " + a_durationModifier + " fCap: " + a_cap + " bPercentage: " + a_percentage + " GameObject: " + this.gameObject );          
            }
        }

        // spin thru the effects and if we have one with the tag, modify its duration                
         foreach ( ModuleEffectState moduleState in m_Effects )
         {
            // Effects flagged this way keep their duration no matter which tag matches.
            if ( !moduleState.m_DurationCannotBeModified )      // this flag is used to stop effects like bards song not being retargetted as debuffs, therefore meaning they can't be removed
            {
                if ( moduleState.ContainsTag( a_tag ) )
                {
                    ModifyDuration( moduleState, a_durationModifier, a_cap, a_percentage );              
                }
            }
         }
        
        //  do the same for any pending area spells, recursively
        for ( int i = 0; i < m_AssociatedAreas.Count; i++ )
        {
            // they don't modify specific area spells as this is not easily definable - instead they 
            // modify the contents of each area spell via the recursive call            

            if ( m_AssociatedAreas[i] != null )
            {
                ModuleController controller = m_AssociatedAreas[i].GetComponent<ModuleController>();

                if ( controller )
                {
                    // Each linked area applies the change to its own effects and then passes it on
                    // to its own linked areas.
                    controller.EffectDurationChangeByTagRPC( a_tag, a_durationModifier, a_cap, a_percentage );
                }
            }
        }
    }

    [RPC]
    public void EffectDurationChangeByTypeRPC( ModuleEffect.EffectName a_effectName, float a_durationModifier, float a_cap, bool a_percentage )
    {
        if ( DebugDetailed() )
        {
            if ( NetworkView.Get(this.gameObject) != null )
            {            
                Logger.Info( GameLog.MODULES, "ModuleController EffectDurationChangeByTypeRPC: " + a_effectName + " fDurationModifier: " + a_durationModifier + " fCap: " + a_cap + " bPercentage: " + a_percentage + " ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController EffectDurationChangeByTypeRPC: " + a_effectName + " fDurationModifier: " + a_durationModifier + " fCap: " + a_cap + " bPercentage: " + a_percentage + " GameObject: " + this.gameObject );            
            }
        }

        // spin thru the effects and if we have one with the effect type, modify its duration
         foreach ( ModuleEffectState moduleState in m_Effects )
         {
             if ( !moduleState.m_DurationCannotBeModified )
             {
                if ( moduleState.m_Effect.m_EffectName == a_effectName )
                {
                    ModifyDuration( moduleState, a_durationModifier, a_cap, a_percentage );
                }
             }
         }

        //  do the same for any pending area spells, recursively
        for ( int i = 0; i < m_AssociatedAreas.Count; i++ )
        {
            // they don't modify specific area spells as this is not easily definable - instead they 
            // modify the contents of each area spell via the recursive call            
            if ( m_AssociatedAreas[i] != null )
            {
                ModuleController controller = m_AssociatedAreas[i].GetComponent<ModuleController>();

                if ( controller )
                {
                    // This uses the same pass-on through linked areas as the tag variant, but
                    // matches on effect name instead of tag.
                    controller.EffectDurationChangeByTypeRPC( a_effectName, a_durationModifier, a_cap, a_percentage );
                }
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////
    // Activate and Deactive referenced effects
    //////////////////////////////////////////////////////////////////////////////////////////////////

    private void HandleActivateChainedEffect( ModuleEffectState a_fromModuleState )
    {
        int activateRef = a_fromModuleState.m_Effect.m_ChainEffectCategoryData.m_ActivateReference;

        if ( DebugMediumOrHigher() )
        {
            if ( NetworkView.Get(this.gameObject) != null )
            {
                Logger.Info( GameLog.MODULES, "ModuleController HandleActivateChainedEffect: " + (Ability_Effects)a_fromModuleState.m_ModuleGuid + "(0x" + a_fromModuleState.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject + " activateReference: " + activateRef );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController HandleActivateChainedEffect: " + (Ability_Effects)a_fromModuleState.m_ModuleGuid + "(0x" + a_fromModuleState.m_ModuleGuid.ToString("X") + "). GameObject: " + this.gameObject + " activateReference: " + activateRef );
            }
        }

        // check that the reference is valid
        if ( UidUtils.IsUidValid( activateRef ) )
        {
            // spin thru our contents
            foreach ( ModuleEffectState moduleState in m_Effects )
            {
                // optimisation, check guids match - theres no need to check things that could have no relevance
                if ( moduleState.m_ModuleGuid != a_fromModuleState.m_ModuleGuid )
                {
                    continue;
                }
                
                // look for this referenced effect - can be inside the group, or the effect its self
                if ( ( moduleState.m_Group.m_ChainReference == activateRef ) || ( moduleState.m_Effect.m_ChainReference == activateRef ) )
                {
                    // found a match - you must add the source area areaSource, so that the area radius is correctly used (the source must be the prefab), NOT this (game object) for looking up the prefabs
                    // data

                    // we could be an area that has been attached to us, so that this area's children effects can be initiated (this is the way to have an area effect on an area effect) - you can only 
                    // have one level of this however
                    if ( ( moduleState.m_Area ) && ( moduleState.m_Area != this.gameObject ) && ( moduleState.m_AreaModuleController != null ) )
                    {
                        moduleState.m_AreaModuleController.HandleActivateChainedEffect( a_fromModuleState );
                    }

                    // this one needs to be activated
                    moduleState.m_Active = true;

                    // For proximity triggers, targets already inside the radius get an initial
                    // breach at the moment of activation.
                    if ( moduleState.m_Effect.m_Trigger == ModuleEffect.TriggerType.OnEnterProximity )
                    {
                        // proximity data is not empty - -if the affector is not area, we need to convert the data into an area effect                        
                        if ( moduleState.m_Effect.m_Affector != ModuleEffect.Affector.Area )
                        {                            
                            // For non-area affectors, the proximity sphere is written into the
                            // effect's area data and not restored afterwards.
                            moduleState.m_Effect.m_AreaCategoryData.m_AreaType = ModuleEffect.AreaCategory.AreaType.Sphere;
                            moduleState.m_Effect.m_AreaCategoryData.m_Radius = moduleState.m_Effect.m_ProximityData.m_Radius;
                            // set to the below so that we can ensure the initial breach outside the area check works - otherwise, a friend player could retarget an enemy object, 
                            // therefore ignoring it because of the tag in the initial breach check
                            moduleState.m_Effect.m_AreaCategoryData.m_TargetSelection = ModuleEffect.AreaCategory.TargetSelection.All;
                            moduleState.m_Effect.m_AreaCategoryData.m_IncludeSource = true;

                            CalculateAreaTargetList( moduleState );
                        }
                        else
                        {
                            // need to spin thru all entities affected, sending them an activation breach info
                            ModuleEffect.AreaCategory oldAreaData = new ModuleEffect.AreaCategory();
                            oldAreaData.m_AreaType = moduleState.m_Effect.m_AreaCategoryData.m_AreaType;
                            oldAreaData.m_Radius = moduleState.m_Effect.m_AreaCategoryData.m_Radius;
                            oldAreaData.m_TargetSelection = moduleState.m_Effect.m_AreaCategoryData.m_TargetSelection;
                            oldAreaData.m_IncludeSource = moduleState.m_Effect.m_AreaCategoryData.m_IncludeSource;
                            oldAreaData.m_ConeAngle = moduleState.m_Effect.m_AreaCategoryData.m_ConeAngle;
                            oldAreaData.m_DisableRaycast = moduleState.m_Effect.m_AreaCategoryData.m_DisableRaycast;
                            oldAreaData.m_HeightOrRange = moduleState.m_Effect.m_AreaCategoryData.m_HeightOrRange;
                            oldAreaData.m_MaxTargets = moduleState.m_Effect.m_AreaCategoryData.m_MaxTargets;
                            oldAreaData.m_IgnoreResultsWithTags = moduleState.m_Effect.m_AreaCategoryData.m_IgnoreResultsWithTags;

                            // overwrite with what the proximity holds in its area data
                            moduleState.m_Effect.m_AreaCategoryData.m_AreaType = ModuleEffect.AreaCategory.AreaType.Sphere;
                            moduleState.m_Effect.m_AreaCategoryData.m_Radius = moduleState.m_Effect.m_ProximityData.m_Radius;
                            // set to the below so that we can ensure the initial breach outside the area check works - otherwise, a friend player could retarget an enemy object, 
                            // therefore ignoring it because of the tag in the initial breach check
                            moduleState.m_Effect.m_AreaCategoryData.m_TargetSelection = ModuleEffect.AreaCategory.TargetSelection.All;
                            moduleState.m_Effect.m_AreaCategoryData.m_IncludeSource = true;

                            // CalculateAreaTargetList fills m_AreaTargetList, which the breach
                            // loop below reads.
                            CalculateAreaTargetList( moduleState );

                            // reset back
                            moduleState.m_Effect.m_AreaCategoryData = oldAreaData;
                        }

                        for ( int j = 0; j < m_AreaTargetList.Count; j++ )
                        {
                            if ( DebugDetailed() )
                            {
                                Logger.Info( GameLog.MODULES, "activate proximity enter, doing initial breach: " + m_AreaTargetList[j].ToString() );
                            }

                            // check if the effect spawned an area, if so use it
                            if ( ( moduleState.m_Area ) && ( moduleState.m_AreaModuleController ) && ( moduleState.m_Effect.m_VFXCategoryData.m_Active ) )
                            {
                                moduleState.m_AreaModuleController.ActivationProximityBreach( moduleState, m_AreaTargetList[j] );
                            }
                            else
                            {
                                ActivationProximityBreach( moduleState, m_AreaTargetList[j] );
                            }
                        }
                    }

                    // now we have the group, effect and area data set correctly, we can call InitiateEffect - ovviously, if this is not an area effect, we don't need to set the area data as this
                    // function just won't be called
                    int nd = 0;
                    
                    // A failed initiation switches the entry back off and takes one stack from it.
                    if ( !InitiateEffect( moduleState, out nd ) )
                    {
                        // set to inactive since we failed initialisation
                        moduleState.m_Active = false;
                        moduleState.m_CurrentStackSize--;
                    }

                    if ( DebugDetailed() )
                    {
                        Logger.Info( GameLog.MODULES, "ModuleController HandleActivateChainedEffect: " + (Ability_Effects)moduleState.m_ModuleGuid + "(0x" + moduleState.m_ModuleGuid.ToString("X") + "). m_InternalGroupIndex: " + moduleState.m_InternalGroupIndex + " m_InternalIndex: " + moduleState.m_InternalIndex );
                    }
                }
            }

            // go deeper
            for ( int i = 0; i < m_AssociatedAreas.Count; i++ )
            {
                if ( m_AssociatedAreas[i] != null )
                {
                    ModuleController controller = m_AssociatedAreas[i].GetComponent<ModuleController>();

                    if ( controller )
                    {
                        controller.HandleActivateChainedEffect( a_fromModuleState );
                    }
                }
            }
        }
    }

    private void HandleDeactivateChainedEffect( ModuleEffectState a_fromModuleState )
    {
        int deactivateRef = a_fromModuleState.m_Effect.m_ChainEffectCategoryData.m_ActivateReference;

        if ( DebugMediumOrHigher() )
        {
            if ( NetworkView.Get(this.gameObject) != null )
            {
                Logger.Info( GameLog.MODULES, "ModuleController HandleDeactivateChainedEffect: " + (Ability_Effects)a_fromModuleState.m_ModuleGuid + "(0x" + a_fromModuleState.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID + " GameObject: " + this.gameObject + " activateReference: " + deactivateRef );
            }
            else
            {
                Logger.Info( GameLog.MODULES, "ModuleController HandleDeactivateChainedEffect: " + (Ability_Effects)a_fromModuleState.m_ModuleGuid + "(0x" + a_fromModuleState.m_ModuleGuid.ToString("X") + "). GameObject: " + this.gameObject + " activateReference: " + deactivateRef );
            }
        }

        if ( UidUtils.IsUidValid( deactivateRef ) )
        {
            // spin thru our contents
            foreach ( ModuleEffectState moduleState in m_Effects )
            {
                // optimisation, check guids match - theres no need to check things that could have no relevance
                if ( moduleState.m_ModuleGuid != a_fromModuleState.m_ModuleGuid )
                {
                    continue;
                }
                
                // look for this referenced effect - can be inside the group, or the effect its self
                if ( ( moduleState.m_Group.m_ChainReference == deactivateRef ) || ( moduleState.m_Effect.m_ChainReference == deactivateRef ) )
                {
                    // we could be an area that has been attached to us, so that this area's children effects can be initiated (this is the way to have an area effect on an area effect) - you can only 
                    // have one level of this however
                    if ( ( moduleState.m_Area ) && ( moduleState.m_Area != this.gameObject ) && ( moduleState.m_AreaModuleController != null ) )
                    {
                        moduleState.m_AreaModuleController.HandleDeactivateChainedEffect( a_fromModuleState );
                    }

                    // found a match - do the deactivation now
                    // no fade out - immediate stop
                    moduleState.m_StackSizeOnRemoval = moduleState.m_CurrentStackSize;
                    moduleState.m_CurrentStackSize = 0;

                    if ( DebugDetailed() )
                    {
                        Logger.Info( GameLog.MODULES, "ModuleController HandleDeactivateChainedEffect: " + (Ability_Effects)moduleState.m_ModuleGuid + "(0x" + moduleState.m_ModuleGuid.ToString("X") + "). m_InternalGroupIndex: " + moduleState.m_InternalGroupIndex + " m_InternalIndex: " + moduleState.m_InternalIndex );
                    }
                }
            }
        }
    }
}
