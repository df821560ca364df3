/*
 * Holds inspector settings for a pickup spawner: autostart, prefab, an object activated on
 * completion, the relic reward and its text, and spawn count limits and scale.
 */
using System;
using WelreLia;
using UnityEngine;

public class PickupSpawnerComponent : MonoBehaviour, IGameInitialisable
{
	public bool autoStart;
	public GameObject pickupPrefab;
	public GameObject activatedOnCompletion;
	public TextID relicRewardTextOverride;
    public float relicsToAward = 1;
    
    [Range(1, 32)]
    public int numberToSpawnMin = 1;
    [HideInInspector]
    public int numberToSpawnMax = 1;
    [Range(0, 4)]
    public float numberToSpawnScale = 1;
    [HideInInspector]
    public int numberToSpawnWith16Players = -1;
}
