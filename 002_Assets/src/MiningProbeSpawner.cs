/*
 * Tracks a player's mining probe state across the network. Creating is synchronised through
 * serialization, and the current probe is set by RPC from a network view ID. GetActiveMiningSite
 * finds a tagged, active mining site whose collider bounds contain a position, and tells the owner
 * by RPC when none does. ProbeCreated clears Creating.
 */
using UnityEngine;

public class MiningProbeSpawner : uLink.MonoBehaviour
{
	[System.Serializable]
	public class ProbeConfig
	{
		public string serverPrefab;
		public string clientPrefab;
	}

    public ProbeConfig[] probePrefabs;
	public Vector3 spawnOffsetPos = new Vector3(0.0f, 0.0f, 0.0f);

	public bool Creating { get; private set; }

	private MiningProbe currentProbe;


    void Start()
    {
    }


    private MiningSite GetActiveMiningSite(Vector3 pos)
    {

        // Check mining site
        GameObject[] sites = GameObject.FindGameObjectsWithTag("MiningSite");
        // When no site is tagged at all, the error is logged and the player is not notified.
        if(sites.Length > 0){
            foreach (GameObject site in sites) {
                MiningSite mSite = site.GetComponent<MiningSite>();
                if(mSite.IsActive()){
				    // bounds is the collider's axis-aligned world box, so a point in a corner of
				    // that box but outside a round or rotated collider still counts.
				    if (site.collider.bounds.Contains( pos )) {
                        return mSite;
                    }
                }
            } 
            // Reached only when tagged sites exist but none is both active and containing pos; the
            // owner is shown a notification.
            this.networkView.RPC("NoMiningSite", uLink.RPCMode.Owner);
            return null; 
        }
        else
        {
            Logging.Logger.Error(GameLog.MINING, "No mining sites found in map");
            return null;
        }

    }

    [RPC]
    private void NoMiningSite()
    {
        // Show UI notifcaiton
        IGameUI.SecondaryNotification("No mining site nearby", true, 3, Faction.UNKNOWN, "Mining/Probe_Fail", TUUINotification.PriorityLevel.Low);
    }

    [RPC]
    private void SetMiningProbe(uLink.NetworkViewID id)
    {
        if(id == uLink.NetworkViewID.unassigned){
            currentProbe = null;

        }
        else
        {
            // Find returns a network view, or null when the view no longer exists.
            uLink.NetworkView probeView = uLink.NetworkView.Find(id);
            // A missing view and a missing object both leave no current probe.
            GameObject probeObject = probeView != null ? probeView.gameObject : null;
            if (probeObject == null)
            {
                currentProbe = null;
            }
            else
            {
                currentProbe = probeObject.GetComponent<MiningProbe>();
            }
        }

    }

    public bool GetCreating() {
        return Creating;    
    }

    public void ProbeCreated(GameObject probe){
        Creating = false;
    }

    /// <summary>
    /// Owner-targeted serialization reuses the same read and write, so the owner and the other
    /// peers see Creating alike.
    /// </summary>
    private void uLink_OnSerializeNetworkViewOwner(uLink.BitStream stream, uLink.NetworkMessageInfo info) {
        uLink_OnSerializeNetworkView(stream, info);    
    }

    void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
        if (stream.isWriting) {
            stream.Write(Creating);    
        }
        else {
            Creating = stream.Read<bool>();        
        }
    }

	public MiningProbe GetCurrentProbe()
	{
		return currentProbe;	
	}

}
