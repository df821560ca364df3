/*
 * Inspector settings for a building spawner: the prefab, faction, rewards on destruction, NPC
 * damage resistance and spawn count. The count has a minimum between 1 and 32 and a scale between
 * 0 and 4, and a set number of spawn points are considered.
 */
using System;
using talneria;
using UnityEngine;
using uLink;
using Logging;

public class BuildingSpawnerComponent : uLink.MonoBehaviour, IAnnotationName
{
    public bool autoStart;
    public GameObject buildingPrefab;
    public GameObject activatedOnCompletion;
    public GameplayFactionId gameplayFaction;
    public bool targetPlayersOnly;
    public float relicsToAwardOnBuildingDestroyed;
    public TextID relicRewardTextOverride;
    public float npcDamageResistancePercent;

    [IntRange(1, 32)]
    public int numberToSpawnMin = 1;
    [HideInInspector]
    public int numberToSpawnMax = 1;
    [Range(0f, 4f)]
    public float numberToSpawnScale = 1;

    public int spawnPointsToConsider = 10;

    /// <summary>
    /// Hidden in the inspector like numberToSpawnMax. It defaults to -1.
    /// </summary>
    [HideInInspector]
    public int numberToSpawnWith16Players = -1;
}
