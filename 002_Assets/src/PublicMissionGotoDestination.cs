/*
 * Networked uLink component holding the object that must be carried.
 */
using uLink;
using UnityEngine;

public class PublicMissionGotoDestination : uLink.MonoBehaviour
{
    public GameObject mustCarryItem;
}
