/*
 * Settings for a goto spawner: prefab, completion object and arrival relic reward.
 */
using uLink;
using UnityEngine;

public class PublicMissionGotoSpawner : uLink.MonoBehaviour
{
    public GameObject gotoPrefab;
    public GameObject activatedOnCompletion;
    public float relicsToAwardOnArrival;
    public TextID relicRewardTextOverride;
}
