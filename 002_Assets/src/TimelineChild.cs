using UnityEngine;

/// <summary>
/// Marks a child as being part of the timeline.  This allows the timeline to clean up when dangling objects exist.
/// </summary>
public class TimelineChild : MonoBehaviour
{
    /// <summary>
    /// The timeline that spawned this object.
    /// </summary>
    public Timeline parent;
}
