using UnityEngine;

/// <summary>Where a player respawns: the point, its facing and the spawn point's information.</summary>
public class SpawnTransform
{
    public Vector3 position;
    public Quaternion rotation;
    public SpawnPointInformation spawnInfo;
}
