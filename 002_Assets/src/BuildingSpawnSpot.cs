/*
 * Marks a building spawn spot and lists building names excluded from it.
 */
using UnityEngine;

public class BuildingSpawnSpot : MonoBehaviour
{
    public string[] excludedBuildings;

    public void Start()
    {
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        // The cube is drawn in local space, 12 units wide, so it follows the spot's rotation and
        // scale. The arrow uses world positions and points 18 units forward.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, Vector3.one * 12f);
        GizmoHelper.DrawArrow(base.transform.position, base.transform.position + (base.transform.forward * 18f), Color.cyan, 16f, 1f, 0.5f);
    }
}
