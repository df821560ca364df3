/*
 * Spawns loot-drop objects on this client when the SpawnLootItems RPC arrives, copies this
 * spawner's tuning fields onto each drop and launches it with a velocity kick. While enabled it
 * listens to two events: on game over it asks every loot drop in the scene to attempt collection
 * by the local player, and when a player client is destroyed it destroys every loot drop.
 * OnLootDropCollected reports a collected item to the server by RPC and shows a HUD notification.
 * Awake registers LootItem bitstream serialization so LootItem values can be passed in these RPCs.
 */
using System;

using UnityEngine;

using WelreLia;
using uLink;
using Logging;

public class LootDropSpawner : uLink.MonoBehaviour
{
    public enum LootDropType : int {
        EnergonOnly,
        Random
    }
    private const string LootDropItemModelDirectory = "LootDropModels/";

    // Configuration
    public float spawnDrag;
    public float spawnVelocity = 15f;    
    public float spawnRadius = 1.5f;
    public float spawnStartYOffset = 2.0f;
    /// <summary>
    /// The launch direction is this vector yawed about world up by the roll angle, then scaled by
    /// spawnVelocity.
    /// </summary>
    public Vector3 spawnDirection = new Vector3(0.0f, 0.8f, 0.2f);
    public float pickupRadius = 8f;
    public float collectSpeedMax = 50f;
    public float collectSpeedAccel = 10f;

    void OnEnable()
    {
        GameModeManager.OnGameModeManagerStateChanged += GameModeManagerStateChanged;
        NetPlayerClient.OnNetPlayerClientDestroyed += this.OnPlayerDestroyed;
    }

    /// <summary>
    /// Removes exactly the handlers added in OnEnable, so a disabled spawner reacts to neither
    /// event.
    /// </summary>
    public void OnDisable()
    {
        GameModeManager.OnGameModeManagerStateChanged -= GameModeManagerStateChanged;
        NetPlayerClient.OnNetPlayerClientDestroyed -= this.OnPlayerDestroyed;
    }

    void GameModeManagerStateChanged(GameModeManagerState state)
    {
        // Dispense the loot to the local player
        if (state == GameModeManagerState.GameOver)
        {
            GameObject localPlayer = PlayerControlClient.localPlayer;
            if (localPlayer != null)
            {
                CollectAllLoot(localPlayer);
            }
        }
    }

    void OnPlayerDestroyed(GameObject go, WelreLia.Bot botID)
    {
        // The player has been destroyed. Clean up any manually deployed prefab spawn objects such as Loot drops.
        LootDropClient[] lootDrops =  FindObjectsOfType(typeof(LootDropClient)) as LootDropClient[];
        // Destroys every LootDropClient found in the scene, not only the ones this spawner
        // created.
        foreach (LootDropClient lootDrop in lootDrops)
        {
            lootDrop.DestroyNow();
        }
    }

    void CollectAllLoot(GameObject vehicle)
    {
        LootDropClient[] lootDrops =  FindObjectsOfType(typeof(LootDropClient)) as LootDropClient[];
        foreach (LootDropClient lootDrop in lootDrops)
        {
            // The method call will determine if the loot drop will be sucked in by the player or not.
            lootDrop.AttemptCollect(PlayerControlClient.localPlayer);            
        }
    }

    /// <summary>
    /// Spawns the given loot items at the given location.
    /// </summary>
    /// <param name="lootItems">Items To Drop.</param>
    /// <param name="spawnPosition">Spawn position.</param>
    /// <param name="rollAngle">Roll angle.</param>
    /// <param name="rollAngleRange">Roll angle range.</param>
    /// <param name="lifeTimeOverride">How long the item drop will stay active for before auto despawning.</param>
    [RPC]
    public void SpawnLootItems(LootItem[] lootItems,Vector3 spawnPosition, float rollAngle, float rollAngleRange, float lifeTimeOverride)
    {
        foreach(LootItem ld in lootItems)
        {
            // Items are skipped when their model uid is outside the LootDropItem section, their
            // amount is zero or negative, or the uid has no name.
            if(false == UidUtils.IsUidInSection<LootDropItem>(ld.modelUid))
                continue;

            if(ld.amount <= 0)
                continue;

            string nameLabel = UidUtils.GetUidName(ld.modelUid);
            if(null == nameLabel)
                continue;

            // Prefabs are looked up by name under LootDropModels/ in Resources; a name with no
            // prefab drops the item without any error.
            GameObject resourcePrefab = (Resources.Load(LootDropItemModelDirectory + nameLabel) as GameObject);

            if (resourcePrefab != null)
            {
                // Each drop starts spawnStartYOffset above the requested position and at the given
                // modelScale on all axes.
                GameObject go = Instantiate(resourcePrefab, spawnPosition + new Vector3(0f, spawnStartYOffset, 0), Quaternion.identity) as GameObject;
                go.transform.localScale = new Vector3(ld.modelScale, ld.modelScale, ld.modelScale);

                LootDropClient loot = go.GetComponent<LootDropClient>();

                loot.Owner = gameObject;
                loot.Item = ld;
                loot.LifeTime = lifeTimeOverride;

                loot.pickupRadius = pickupRadius;
                loot.ejectDrag = spawnDrag;
                loot.collectSpeedMax = collectSpeedMax;
                loot.collectSpeedAccel = collectSpeedAccel;
    
                // With rollAngle 90 and rollAngleRange 30 the yaw is picked in [75, 105] degrees.
                // VelocityChange ignores mass, so with the defaults the drop leaves at about 15 ×
                // 0.82 ≈ 12.4 units per second, the length of spawnDirection being about 0.82.
                Vector3 direction = Quaternion.AngleAxis(rollAngle + UnityEngine.Random.Range(-rollAngleRange * 0.5f, rollAngleRange * 0.5f), Vector3.up) * spawnDirection;
                go.rigidbody.AddForce(direction * spawnVelocity, ForceMode.VelocityChange);
            }
        }
    }

    void OnLootDropCollected(System.Object item)
    {
        // Inform the server
        LootItem itemInfo = item as LootItem;
        // The server is told first, then the HUD label is chosen from the item type.
        networkView.RPC("CollectedLootItem", RPCMode.Server, itemInfo);

        // Send result to client notification panel
	    String wordToDisplay;
	    bool isEnergon = false;
        // Energon shows ENERGON and sets the energon flag; an item shows its database name or LOOT
        // if none is found; any other type shows LOOT.
        if (itemInfo.itemType == LootItem.ItemType.Energon)
        {
            wordToDisplay = "ENERGON";
		    isEnergon = true;
        }
        else if (itemInfo.itemType == LootItem.ItemType.Item)
        {
            string _name = GameItemDatabase.GetItemName(itemInfo.itemUid);
            if (_name != null)
            {
                wordToDisplay = _name;
            }
            else 
            {
                wordToDisplay = "LOOT";
            }
        }
        else
        {
            wordToDisplay = "LOOT";
        }
	
		ProxyHUDComponent proxyHUDClient = PlayerControlClient.localPlayer.GetComponent<ProxyHUDComponent>();
		proxyHUDClient.SendLootCollectedNotification(wordToDisplay, itemInfo.amount, isEnergon);

    }

    void Awake()
    {
        // Registration runs in Awake, before any of this component's other callbacks.
        LootItem.RegisterBitstream();
    }

}
