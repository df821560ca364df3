/*
 * Decides whether a player can interact with the mining site on the same object. CanInteract runs
 * its checks in order and stops at the first one that fails, and that check's message becomes the
 * unusable reason. The base trigger decides only when all checks pass.
 */
using UnityEngine;
using WelreLia;

public class MiningTrigger : ContextTrigger
{	
	private MiningSite miningSite;
	
    // Use this for initialization
    public override void Start()
    {
        base.Start();
		
        // get mining site
        miningSite = GetComponent<MiningSite>();
        if (!miningSite)
        {
            Logging.Logger.Error(GameLog.MINING, "No mining site found in game object", this);
            return;
        }
	}
	
	public override bool CanInteract(GameObject player, out LocString unusableReason)
    {        
		// An inactive site, or one hidden from this player's network owner, fails with no message.
		if(!miningSite.IsActive() || 
		    !miningSite.IsVisibleTo(player.uLinkNetworkView().owner)){
            unusableReason = null;
            return false;
        }
        // maxProbes is the cap, compared against the probe count the site receives by RPC.
        if (miningSite.GetNumProbes() >= miningSite.maxProbes){
            unusableReason = LocString.New(TextID.UIGameNoRoomAtMiningSite);
            return false;
        }
        if (EnergonStoreComponent.GetEnergonStoreInterface(player, energonType).IsEnergonStoreFull())
        {
            unusableReason = LocString.New(TextID.GenericHUDCarryingMaxEnergon);
            return false;
        }

        CombatEffect combat = player.GetComponentInChildren<CombatEffect>();
        if (combat && combat.EquipmentUseBlocked())
        {
            unusableReason = LocString.New(TextID.UIGameCannotUseEquipment);
            return false;
        }

        
        //check if the local player can use this
        MiningProbeSpawner spawner = player.GetComponent<MiningProbeSpawner>();
        // Players without a spawner skip the probe checks.
        if(spawner){ 
            if(spawner.Creating){
                //creating a mining probe ...
                unusableReason = null;
                return false;
            }

            MiningProbe p = spawner.GetCurrentProbe(); 
            // An existing probe at this same site blocks another one; a probe at a different site
            // does not.
            if(p && p.GetMiningSite() == miningSite){ 
                //already have a mining probe at this site ...
                unusableReason = null;
                return false;
            }
        }
        return base.CanInteract(player, out unusableReason);

	}
}
