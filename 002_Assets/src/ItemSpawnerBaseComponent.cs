/*
 * Holds spawner settings only: the item prefab, the spawn point, the spawned instance and two
 * flags.
 */
using UnityEngine;
using uLink;

public class ItemSpawnerBaseComponent : uLink.MonoBehaviour {

	public GameObject itemToSpawn;
	public GameObject spawnLocation;
	public GameObject spawnedItem;
	public bool returnPoint = true;
	public bool itemRequiredForCapture = true;

}
