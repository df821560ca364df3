/*
 * Describes a player spawn point and the child spawn locations under it. Child locations are
 * collected in Awake, but the point joins the spawn manager only when GameModeManager reports
 * initialisation, which is also when its faction is resolved. Disabling it unsubscribes and
 * removes it from the manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
/// <summary>
/// Per-point spawn settings, serialized so they can be edited in the inspector.
/// </summary>
[System.Serializable]
public class SpawnPointInformation
{
    public bool hangarSpawn = false;
    public bool tagPlateSpawn = false;
    public bool useNitro = false;
    public bool canSpawnAsBot = true;
    public bool canSpawnAsVehicle = true;
    public bool usePortalVFX = true;
    public bool runOut = true;
    public bool jumpAtEnd = true;
    public float runTime = 1f;
    public float driveTime = 2.5f;
    public float portalDistance = 10;
}

public class PlayerSpawnPoint : MonoBehaviour 
{
    public SpawnPointInformation m_spawnInfo;
    public List<GameModeImpl> m_mapTransitionFrom = new List<GameModeImpl>(); // Game modes this is valid to spawn from when transitioning maps.
    public GameObject linkedEQObjectiveObject;
    [HideInInspector]
    public Faction faction = Faction.UNKNOWN;

    private List<SpawnLocationComponent> m_spawnLocations = new List<SpawnLocationComponent>();
	
	public List<SpawnLocationComponent> SpawnLocations
	{
		get
		{
			return m_spawnLocations;
		}
	}
	
    void Awake()
    {
        // Collects active child spawn locations; inactive ones are skipped.
        m_spawnLocations = new List<SpawnLocationComponent>(GetComponentsInChildren<SpawnLocationComponent>());
    }

    void OnEnable()
    {
        GameModeManager.OnInitialisedCallback += OnInitialised;
    }

    void OnDisable()
    {
        GameModeManager.OnInitialisedCallback -= OnInitialised;
        PlayerSpawnManagerBase.RemoveSpawnPoint(this);
    }

    void OnInitialised()
    {
        faction = FactionProvider.GetFaction(gameObject, true);
        PlayerSpawnManagerBase.AddSpawnPoint(this);
    }

    public SpawnLocationComponent GetSpawnLocationSinglePlayer()
    {
        // Random.Range on integers excludes the maximum, so the index runs from 0 to Count-1; an
        // empty list makes the indexing throw.
        return m_spawnLocations[UnityEngine.Random.Range(0, m_spawnLocations.Count)];
    }
}
