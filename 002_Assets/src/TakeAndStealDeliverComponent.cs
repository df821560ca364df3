using UnityEngine;

/// <summary>
/// COMPONENT - What can be taken and the return pad
/// </summary>
public class TakeAndStealDeliverComponent : uLink.MonoBehaviour
{
	/// <summary>
	/// ClassType of the item that is taken
	/// </summary>
	public string acceptedItem;

	/// <summary>
	/// The object to instantiate as a replcement
	/// </summary>
	[PrefabAssetStreamMe]
	public GameObject itemToSpawn;

	/// <summary>
	/// The spawned item
	/// </summary>
	public GameObject spawnedItem = null;

	/// <summary>
	/// Location to return the Flag to score
	/// </summary>
	[PrefabAssetStreamMe]
	public GameObject ReturnPad = null;

	/// <summary>
	/// Shield that covers the flag
	/// </summary>
	public GameObject DomeShield = null;
    
    [talneria.ObjectiveId]
    public int FlagCapturedMessage;

    [talneria.ObjectiveId]
    public int FlagTakenMessage;
    
	/// <summary>
	/// Gameplay Faction for the Flag at the CapturePoint
	/// </summary>
	private GameplayFactionId tasCapturepointGameplayFaction;

	/// <summary>
	/// Gameplay Faction for the Flag
	/// </summary>
	private GameplayFactionId flagGameplayFaction;


    /// <summary>
    /// Called over the network to show or hide the dome; a missing DomeShield is ignored.
    /// </summary>
    [RPC]
    private void OnShielding(bool shield)
    {
        if(DomeShield)
        {
            DomeShield.SetActive(shield);
        }
    }

}
