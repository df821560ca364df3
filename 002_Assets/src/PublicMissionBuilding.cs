/*
 * Component holding the drop pod prefab for a public mission building.
 */
using UnityEngine;

public class PublicMissionBuilding : MonoBehaviour
{
    public GameObject dropPodPrefab;
}
