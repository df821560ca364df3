/*
 * Mirrors its own enabled state onto the referenced RadarMarker, so the marker exists only while
 * this component is enabled.
 */
using UnityEngine;

public class RadarMarkerObjectiveComponent : MonoBehaviour 
{
    public RadarMarker radarMarkerComponent;
    
    void OnEnable()
    {
        radarMarkerComponent.enabled = true;
    }
    
    void OnDisable()
    {
        radarMarkerComponent.enabled = false;
    }
}
