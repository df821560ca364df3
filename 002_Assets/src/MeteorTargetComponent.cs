/*
 * Settings for meteor spawning: destinations, prefabs, an origin, ranges for shard count and
 * elevation, and an arrive objective. Start only checks that shardsMax does not exceed the number
 * of destinations, and logs an error otherwise, e.g. 5 shards with 3 destinations.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeteorTargetComponent : uLink.MonoBehaviour
{
    public List<Transform> destinations = new List<Transform>();
    public GameObject meteorPrefab;
    public GameObject groundDebrisPrefab;
    public Transform origin;
    public int shardsMin = 0;
    public int shardsMax = 0;
    public float elevationMin = 0;
    public float elevationMax = 0;
    public bool automaticMeteor = false;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int arriveObjective;

    void Start()
    {
        if(shardsMax > destinations.Count)
            Logging.Logger.ErrorFormat<GameLog>( GameLog.GAME_COMPONENTS, "{0}: Not enough destinations to spawn up to {1} shards", this, shardsMax );
    }

    void OnDestroy()
    {

    }
}
