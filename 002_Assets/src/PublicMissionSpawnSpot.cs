/*
 * Declares a Unity component type that adds no state of its own.
 */
using UnityEngine;

public class PublicMissionSpawnSpot : MonoBehaviour
{
    public void Start()
    {
    }

}
