/*
 * Mission component linking a PublicMission, the area it tracks (Any or one of ten numbered areas)
 * and a minimum player count.
 */
using UnityEngine;

public class PublicMissionProxy : MonoBehaviour, IPublicMissionComponent
{
    public enum TrackedArea
    {
        Any = 0,
        Area01 = 1,
        Area02 = 2,
        Area03 = 3,
        Area04 = 4,
        Area05 = 5,
        Area06 = 6,
        Area07 = 7,
        Area08 = 8,
        Area09 = 9,
        Area10 = 10
    }

    public PublicMission mission;
    public TrackedArea trackedArea;
    public int minimumPlayersForMission;
}
