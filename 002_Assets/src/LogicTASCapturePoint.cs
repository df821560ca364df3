/*
 * Capture point built on KOTHCapturePointComponent, with RPCs for a drop-pod effect and for
 * locator HUD visibility. Awake hides the locator marker, and SetVisibility turns it on or off
 * only for the local player's faction. DropPodFall sets the timeline's faction from the inherited
 * m_hillState before playing it at this transform. ActivateBuilding stores the object behind a
 * network view in DropPod2.
 */
using UnityEngine;
using Logging;

public class LogicTASCapturePoint : KOTHCapturePointComponent
{
    public CapturePointId m_capturepoints;

    public GameObject DropPodTimeline;
    private GameObject DropPod;
    public GameObject DropPod2;
    public GameObject DropPodBuilding;
    public float knockbackAmount = 500;
    public float knockbackAngle = 30;
    public float impactRadius = 8;
    public int CaptureReset = 180;
    private GameplayFactionId gameplayFaction;
    public bool NoStartUpDelay = false;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int GameStartObjective;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int AutobotCapturedObjective;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int DecepticonCapturedObjective;

    private LocatorHUDComponent locatorHUDComponent;

    private void Awake()
    {
        locatorHUDComponent = GetComponent<LocatorHUDComponent>();
        // Starts hidden; SetVisibility is what enables it again.
        if(locatorHUDComponent){
            locatorHUDComponent.enabled = false;
        }
    }

    [RPC]
    private void DropPodFall(bool param)
    {
        if(DropPodTimeline && param)
        {
            var faction = DropPodTimeline.GetComponent<FactionComponent>();
            
            if(faction){
                // Any other hill state leaves the faction component's value unchanged.
                switch (m_hillState){
                    case CapturePointState.AutobotOwned:
                        faction.faction = GameplayFactionId.AUTOBOT;
                        break;
                    case CapturePointState.DecepticonOwned:
                        faction.faction = GameplayFactionId.DECEPTICON;
                        break;
                }
            }
            
            // The effect is played even when the timeline has no FactionComponent.
            VisualEffect.Play(DropPodTimeline, transform.position, transform.rotation, 0);
        }

    }

    [RPC]
    private void ActivateBuilding(uLink.NetworkViewID id)
    {
        var networkView = uLink.NetworkView.Find(id);   
        
        DropPod2 = networkView.gameObject;
    }

    [RPC]
    private void DeActivateBuilding()
    {

    }

    [RPC]
    private void SetVisibility( Faction faction,bool visible,bool component )
    {
        // Fetched again on each call instead of relying on the copy cached in Awake.
        locatorHUDComponent = GetComponent<LocatorHUDComponent>();
        // Calls that name another faction are ignored on this client.
        if(locatorHUDComponent && faction == NetworkUserSingleton.instance.GetFaction())
        {
            locatorHUDComponent.enabled = visible;
            // Render state follows the component argument, independently of visible.
            GameObjectExtensions.SetRenderState(gameObject, component);
        }
    }

}
