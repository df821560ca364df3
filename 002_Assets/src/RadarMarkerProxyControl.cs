/*
 * Holds the on-screen and off-screen children that RadarMarker toggles, plus the last flat
 * distance RadarMarker measured.
 */
using UnityEngine;
public class RadarMarkerProxyControl : MonoBehaviour
{
    public GameObject onScreen;
    public GameObject offScreen;
    public float distance;
}
