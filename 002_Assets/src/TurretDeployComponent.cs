/*
 * Lets a player place one personal turret by pressing a key. Update checks the local conditions,
 * namely the building flag, no turret already deployed and enough energon, and then asks the
 * server to place the turret by RPC. The server replies with FinalizeBuildTurretRPC, which records
 * the turret so that OnGUI shows its health and shields. TurretDestroyedRPC clears it, which
 * allows another deployment.
 */
using UnityEngine;
using Logger = Logging.Logger;


public class TurretDeployComponent : uLink.MonoBehaviour
{
#region Public Attrib
    public GameObject           m_turretPrefab;
    public KeyCode              m_deployKey = KeyCode.O;
    /// <summary>
    /// Checked against EnergonStoreComponent.CanSpend before the request is sent. Nothing in this
    /// component deducts it.
    /// </summary>
    public int                  m_energonCost = 75;
	public bool					m_allowBuilding = false;
#endregion

#region Attrib
    private GameObject          m_deployedTurret;
    private EnergonStoreComponent m_energonStore;
#endregion
    
#region Unity
    private void Start()
    {
        if(m_turretPrefab == null)
        {
            Logger.Error(GameLog.GAME_COMPONENTS, "NO Turret Prefab Provided", this);
        }
        m_energonStore = GameObjectExtensions.GetComponentInParents<EnergonStoreComponent>(gameObject, true);
    }

    private void Update()
    {
		// Both the key press and m_allowBuilding must be true. m_allowBuilding defaults to false,
		// so deployment is off until it is enabled.
		if (Input.GetKeyDown(m_deployKey) && m_allowBuilding)
        {
            if(m_deployedTurret != null)
            {
                IGameUI.PrimaryNotification("Already have turret Deployed!", true);
                return;
            }
            if(!m_energonStore.CanSpend(m_energonCost))
            {
                Debug.LogError("Can't Afford: " + m_energonCost);
                IGameUI.PrimaryNotification("Can't Afford: " + m_energonCost, true);
                return;
            }
            // The request carries no arguments, and m_deployedTurret stays null until the server
            // answers with FinalizeBuildTurretRPC.
            networkView.RPC("RequestPlaceTurretRPC", uLink.RPCMode.Server);  
        }
    }

    /// <summary>
    /// Percentages are truncated by the int cast, so a normalised value of 0.456 is shown as 45 %.
    /// </summary>
    public void OnGUI()
    {
        if(m_deployedTurret == null)
        {
            return;
        }

        //Health Shield Turret
        HealthComponent health = m_deployedTurret.GetComponent<HealthComponent>();
        int cur_perc = (int)(health.GetNormalisedHealthValue() * 100.0f);
        int cur_shield = (int)(health.GetNormalisedShieldValue() * 100.0f);
    
        GUILayout.BeginArea(new Rect(0.0f, 0.0f, 200f, 200f));
        GUI.Box(new Rect(10f, 10f, 120f, 80f), new GUIContent("Personal Turret"));
        GUI.Label(new Rect(20f, 30f, 400f, 20f), "Health: " + cur_perc + " %");
        GUI.Label(new Rect(20f, 50f, 400f, 20f), "Shields: " + cur_shield + " %");
        GUILayout.EndArea();  
    }
#endregion

#region RPC

    /// <summary>
    /// Resolves the network view ID sent by the server to its GameObject and keeps it as the
    /// deployed turret.
    /// </summary>
    [RPC]
    private void FinalizeBuildTurretRPC(uLink.NetworkViewID nID)
    {
        Debug.LogError("FinalizeBuildTurretRPC: " + nID);
        uLink.NetworkView view = uLink.NetworkView.Find(nID);
        m_deployedTurret = view.gameObject;
    }

    /// <summary>
    /// Clearing the reference hides the GUI panel and lets Update send a new placement request.
    /// </summary>
    [RPC]
    private void TurretDestroyedRPC()
    {
        m_deployedTurret = null;
    }

#endregion
}
