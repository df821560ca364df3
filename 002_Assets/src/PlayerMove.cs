using System;
using UnityEngine;

/// <summary>
/// One move of the owning player, kept by NetPlayerClient until the server validates a position
/// and replayed on a correction. Moves order by time stamp, so the list can be searched by it.
/// </summary>
public struct PlayerMove : IComparable<PlayerMove>
{
    public double timeStamp;
    public float deltaTime;
    public Vector3 velocity;
    public bool robotForm;

    public int CompareTo(PlayerMove other)
    {
        return timeStamp.CompareTo(other.timeStamp);
    }
}
