/*
 * Networked component that holds only an array of shard prefabs.
 */
using UnityEngine;

public class MeteorShardCreator : uLink.MonoBehaviour
{
   public GameObject[] shardPrefabs;
}
