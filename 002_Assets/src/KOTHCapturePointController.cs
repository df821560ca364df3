/*
 * Spawns pointsRequired copies of the capture point prefab under this object in a horizontal row,
 * labels them A to D in order, and shifts this object left by half the row length.
 */
using UnityEngine;

public class KOTHCapturePointController : MonoBehaviour
{


    public GameObject capturePointPrefab;
    /// <summary>
    /// pointsRequired must stay at most four, the size of this array and of the label list.
    /// </summary>
    public GameObject[] capturePoints = new GameObject[4];
    private string[] capturePointLabels =  { "A", "B", "C", "D" };

    public int pointsRequired;

    void Start()
    {
        KOTHCapturePoint capturePoint = capturePointPrefab.GetComponent<KOTHCapturePoint>();
        GameObject iconObject = capturePoint.iconObject;
        UISprite iconObjectSprite = iconObject.GetComponent<UISprite>();

        float iconScaleF = iconObjectSprite.transform.localScale.x;

        for (int i = 0; i < pointsRequired; i++) {
            capturePoints[i] = NGUITools.AddChild(gameObject, capturePointPrefab);

            Transform capturePointTransform = capturePoints[i].transform;
            // Spacing is the prefab icon's x scale plus 10: with scale 40 and three points, x is
            // 0, 50 and 100, the row length is 150 and the parent moves to x -75.
            float xPos = i * (iconScaleF + 10);
            capturePointTransform.localPosition = new Vector3(xPos, 0);

            KOTHCapturePoint captureScript = capturePoints[i].GetComponent<KOTHCapturePoint>();
            captureScript.point = capturePointLabels[i];
        }

        float allPointsSize = pointsRequired * (iconScaleF + 10);
        Transform parentTransform = gameObject.transform;
        parentTransform.localPosition = new Vector3(-allPointsSize / 2, parentTransform.localPosition.y);
            
    }

    void Update()
    {

    }
} // End of Script
