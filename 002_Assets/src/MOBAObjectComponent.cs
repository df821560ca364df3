/*
 * A built structure that attaches itself to a blueprint, reports to the inventory rule and drives
 * faction-specific effects. The SetRemoteOwner RPC finds the owning blueprint, links it back
 * through its BlueprintTrigger, and reparents this object under a "Constructed" object. Update
 * registers with GameModeRuleInventory while no ConstructableComponent is present, and
 * ConstructionFinished registers and marks the structure active. OnDisable reports destruction
 * and, on the server, clears buffered RPCs. UpdateBeamVFXCoroutine waits for streamed prefabs,
 * spawns mining and active effects aimed at the previous link on the HQ's paths, then sets the
 * active flag.
 */
using System.Collections;
using UnityEngine;
using Logging;
using System.Collections.Generic;

public class MOBAObjectComponent : uLink.MonoBehaviour
{

    public string MOBAName = string.Empty;
    /// <summary>
    /// IsDrillTower treats any positive rate as a drill tower; zero or a negative rate is not one.
    /// </summary>
    public float m_energonPoolPerSecond;
    /// <summary>
    /// Set only when RegisterWithInventory finds the rule, which stops Update from retrying.
    /// </summary>
    private bool m_registered;
    private bool m_isActive = false;
    private GameObject m_owningBlueprint;
    private BlueprintTrigger m_owningBlueprintTrigger;
    /// <summary>
    /// These prefab fields carry group 0 of the attribute; the coroutine waits on
    /// PrefabAssetStreamer.AssetsAreLoaded(this, 0) before using them.
    /// </summary>
    [PrefabAssetStreamMe(0)]
    public GameObject m_miningVFXPrefab;
    [PrefabAssetStreamMe(0)]
    public GameObject m_miningVFXPrefabAutobot;
    [PrefabAssetStreamMe(0)]
    public GameObject m_miningVFXPrefabDecepticon;
    private GameObject m_miningVFX;
    private GameObject m_owningHQ;
    private GameObject m_previousLink;
    [PrefabAssetStreamMe(0)]
    public GameObject m_autobotActiveVFX;
    [PrefabAssetStreamMe(0)]
    public GameObject m_decepticonActiveVFX;
    /// <summary>
    /// Starts true, so SetOwningHQ only stores the HQ until OnFinishActivating clears the flag.
    /// </summary>
    private bool m_isActivating = true;

    public bool IsActive()
    {
        return m_isActive;
    }

    [RPC]
    public void SetRemoteOwner( uLink.NetworkViewID ownerView )
    {
        var viewOwnerID = uLink.NetworkView.Find(ownerView);
        // A Unity object tests false when null or destroyed, so an unknown view id takes the else
        // branch.
        if (viewOwnerID)
        {
            m_owningBlueprint = viewOwnerID.gameObject;
            m_owningBlueprintTrigger = m_owningBlueprint.GetComponent<BlueprintTrigger>();
            // When the trigger is missing, the error is logged and the method returns with
            // m_owningBlueprint set but with no back-link and no reparenting.
            if( m_owningBlueprintTrigger == null ){
                Logging.Logger.Error<GameLog>( GameLog.GAME_COMPONENTS,new object[]{ "Missing BlueprintTrigger on: " + m_owningBlueprint } );
                return;
            }
            m_owningBlueprintTrigger.SetBuiltObject( gameObject );
            m_owningBlueprintTrigger.proxyHUDComponent = GetComponent<ProxyHUDComponent>();

            // Reuses a child of this object named "Constructed" or else creates a new one; after
            // the next two lines the hierarchy is blueprint, then Constructed, then this object.
            var goConstructed = GameObjectExtensions.FindChildGameObjectByName( gameObject,"Constructed",true );
            goConstructed = goConstructed ? goConstructed : new GameObject( "Constructed" );
            goConstructed.transform.parent = m_owningBlueprint.transform;
            transform.parent = goConstructed.transform;
        }
        else
        {
            // Only the blueprint link is cleared; the parent transforms are left as they are.
            m_owningBlueprint = null;
        }
    }

    [RPC]
    private void SetCreator(uLink.NetworkViewID playerID)
    {
    }

    public void SetOwningHQ( GameObject owner )
    {
        m_owningHQ = owner;
        // While activating, only the HQ is stored; OnFinishActivating runs the beam update
        // afterwards.
        if( !m_isActivating ) UpdateBeamVFX();
    }

    private void OnFinishActivating()
    {
        m_isActivating = false;
        UpdateBeamVFX();
    }

    private void UpdateBeamVFX()
    {
    }

    private GameObject GetPreviousLink( List<GameObject> path )
    {
        // Starts from the HQ, so the link before this object's builder is returned. For a path [A,
        // B, C] where B's built object is this one, the result is A; if A built it, the result is
        // the HQ; if no link matches, the result is null.
        GameObject previous = m_owningHQ;
        foreach( var link in path )
        {
            var trigger = link.GetComponent<BlueprintTrigger>();
            if( trigger && trigger.GetBuiltObject() == gameObject )
                return previous;
            previous = link;
        }
        return null;
    }

    private Transform GetBeamEndPoint()
    {
        DefenceHQComponent hqComponent = m_owningHQ.GetComponent<DefenceHQComponent>();
        // Searches the middle, top and bottom paths of the HQ's DefenceHQComponent in that order,
        // and falls back to the HQ itself.
        m_previousLink = GetPreviousLink( hqComponent.m_middlePath );
        if( m_previousLink == null ) m_previousLink = GetPreviousLink( hqComponent.m_topPath );
        if( m_previousLink == null ) m_previousLink = GetPreviousLink( hqComponent.m_bottomPath );
        if( m_previousLink == null ) m_previousLink = m_owningHQ;

        // Prefers an EnergonFocusPoint child and then an EnergonPoint child of the previous link;
        // if neither is found, it logs and returns the HQ's transform.
        var endPoint = GameObjectExtensions.FindChildGameObjectByName( m_previousLink, "EnergonFocusPoint", true );
        if( endPoint == null ) endPoint = GameObjectExtensions.FindChildGameObjectByName( m_previousLink, "EnergonPoint", true );
        if( endPoint != null ) return endPoint.transform;

        Logging.Logger.ErrorConcat<GameLog>( GameLog.GAME_COMPONENTS,new object[]{ "Failed to get Beam End Point for: ",gameObject } );
        return hqComponent.transform;
    }

    private IEnumerator UpdateBeamVFXCoroutine()
    {
        // Without an HQ nothing is spawned and m_isActive is not set.
        if( m_owningHQ == null )
            yield break;

        var faction = FactionProvider.GetFaction( gameObject );
        DefenceHQComponent hqComponent = m_owningHQ.GetComponent<DefenceHQComponent>();
        // The notification shows only when the HQ has more than one extraction node. The key joins
        // the faction and MOBAName, e.g. an Autobot faction with MOBAName "Drill" gives
        // "ConstructionHUDAutobotDrillConstructed"; any other faction uses "Decepticon".
        if(hqComponent && hqComponent.GetNumberOfExtractionNodes() > 1)
        {
            var factionText = faction == Faction.AUTOBOT ? "Autobot" : "Decepticon" ;
            var notificationString = "ConstructionHUD" + factionText + MOBAName + "Constructed";
            IGameUI.PrimaryNotification( TextLookup.Lookup(notificationString), TextLookup.Lookup(notificationString), 3, null, null, null);    
        } 

        // Set before the wait so that SetOwningHQ calls made during loading skip the beam update.
        m_isActivating = true;
        // Yields one frame at a time until streamed group 0 has loaded.
        while( !PrefabAssetStreamer.AssetsAreLoaded( this, 0 ) )
        {
            yield return null;
        }

        // The generic prefab gates the whole mining effect; a faction prefab replaces it only when
        // that prefab is assigned.
        if( m_miningVFXPrefab )
        {
            GameObject miningPrefab = faction == Faction.AUTOBOT ? m_miningVFXPrefabAutobot : m_miningVFXPrefabDecepticon ;
            miningPrefab = ( miningPrefab != null ) ? miningPrefab : m_miningVFXPrefab;
            // The EnergonPoint child of this object is used both as the spawn position and as the
            // parent of the effect.
            var energonPoint = GameObjectExtensions.FindChildGameObjectByName( gameObject, "EnergonPoint", true );
            m_miningVFX = (GameObject)Instantiate( miningPrefab, energonPoint.transform.position, Quaternion.identity );
            if (m_miningVFX == null)
            {
                Logging.Logger.Error<GameLog>( GameLog.GAME_COMPONENTS,new object[]{ "FAILED TO CREATE MINING EFFECT: " + miningPrefab } );
                yield break;
            }
            m_miningVFX.transform.parent = energonPoint.transform;
            Transform endTarget = GetBeamEndPoint();

            // Each beam-like component found under the effect is aimed at the same end transform;
            // any that are absent are skipped.
            var beam = m_miningVFX.GetComponentInChildren<WaveBeam>();
            if(beam)
            {
                beam.target = endTarget;
            }
            var lookat = m_miningVFX.GetComponentInChildren<LookAtAndStretch>();
            if(lookat)
            {
                lookat.target = endTarget;
            }
            var particleTravel = m_miningVFX.GetComponentInChildren<ParticleTravel>();
            if( particleTravel)
            {
                particleTravel.target = endTarget;
            }
        }

        // Any faction other than Autobot selects the Decepticon effect.
        var activeVFX = faction == Faction.AUTOBOT ? m_autobotActiveVFX : m_decepticonActiveVFX;

        if (activeVFX) {
            var effectTimeline = (GameObject)Instantiate( activeVFX, transform.position, transform.rotation );
            effectTimeline.transform.parent = transform;
        }

        // A 0.1 second wait separates spawning the effects from marking the structure active.
        yield return new WaitForSeconds( 0.1f );

        m_isActive = true;
    }

    public GameObject GetBlueprint()
    {
        return m_owningBlueprint;
    }

    public GameObject GetHQ()
    {
        return m_owningHQ;
    }

    public bool IsDrillTower()
    {
        return m_energonPoolPerSecond > 0;
    }

    private void Update()
    {
        // Polls on every frame until registration succeeds; while a ConstructableComponent is
        // present, registration waits for ConstructionFinished.
        if( !m_registered )
        {
            var constructableComponent = gameObject.GetComponent<ConstructableComponent>();
            if( constructableComponent == null )
            {
                RegisterWithInventory();
            }
        }
        
    }

    /// <summary>
    /// Registers and marks the structure active at once, without the coroutine's asset wait.
    /// </summary>
    private void ConstructionFinished( bool param )
    {
        RegisterWithInventory();
        m_isActive = true;
    }

    private void RegisterWithInventory()
    {
        var rdinventory = GameModeManager.GetRule<GameModeRuleInventory>();
        if( rdinventory )
        {
            rdinventory.MOBAObjectCreated( FactionProvider.GetFaction( gameObject ), gameObject );
            m_registered = true;
        }
    }

    public void OnDisable()
    {
        // On the server, buffered SetRemoteOwner and SetCanBeAttacked calls for this view are
        // removed so that they are not replayed to peers.
        if( networkView && uLink.Network.isServer )
        {
            uLink.Network.RemoveRPCsByName( networkView.viewID, "SetRemoteOwner" );
            uLink.Network.RemoveRPCsByName( networkView.viewID, "SetCanBeAttacked" );
        }

        // Destruction is reported on every disable whenever the rule exists, whether or not
        // m_registered was set.
        var rdinventory = GameModeManager.GetRule<GameModeRuleInventory>();
        if( rdinventory )
        {
            rdinventory.MOBAObjectDestroyed( FactionProvider.GetFaction( gameObject ), gameObject );
        }
    }

    public void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo a)
    {
        // The first value read from the initial data is a Faction, so the instantiating side must
        // write a Faction first.
        var rdfaction = a.networkView.initialData.Read<Faction>();
        var comp = gameObject.GetComponent<FactionComponent>();
        // An existing FactionComponent receives the converted gameplay faction; otherwise a
        // SimpleFactionProvider is reused or added and given the raw faction.
        if (comp != null)
        {
            comp.faction = FactionUtils.GetGameplayFactionFromFaction(rdfaction);
        }
        else
        {
            SimpleFactionProvider factionComp = null;
            if( (factionComp = gameObject.GetComponent<SimpleFactionProvider>()) == null )
                factionComp = gameObject.AddComponent<SimpleFactionProvider>();
            factionComp.SetFaction(rdfaction);
        }
        return;
    }

    [RPC]
    private void SetCanBeAttacked( bool val )
    {
        var locatorHUDComponent = GetComponent<LocatorHUDComponent>();
        // Changes only the locator's visibility flag; an object without a locator ignores the
        // call.
        if(locatorHUDComponent) locatorHUDComponent.isVisible = val;
    }
}
