/*
 * Places the optimum marker along the fill bar at optimumPercentage of the bar's x scale, once at
 * start: a bar scaled 200 with 30 puts the marker at x 60, keeping its y.
 */
using UnityEngine;

public class SetOptimum : MonoBehaviour
{
    public int optimumPercentage;
    public GameObject fillBar;
    public GameObject optimumMarker;

	// Use this for initialization
	void Start () {
        Transform fillBarTransform = fillBar.transform;
        Transform optimumMarkerTransform = optimumMarker.transform;
        float optimumPosistion = (fillBarTransform.localScale.x / 100) * optimumPercentage;
        Vector3 newPos = new Vector3(optimumPosistion, optimumMarkerTransform.localPosition.y);

        optimumMarkerTransform.localPosition = newPos;

	}
} // End of Script
