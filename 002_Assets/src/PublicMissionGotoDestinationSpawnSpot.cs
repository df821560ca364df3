/*
 * In the editor, draws an orange-red sphere at this spot, following its position and rotation and
 * sized by its world x scale.
 */
using UnityEngine;

public class PublicMissionGotoDestinationSpawnSpot : MonoBehaviour
{
    public void Start()
    {
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1.0f, 0.27f, 0.0f);
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        Gizmos.DrawSphere(Vector3.zero, transform.lossyScale.x);
    }
}
