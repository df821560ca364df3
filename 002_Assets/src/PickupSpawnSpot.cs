/*
 * Marks a pickup spawn position, drawn in the editor as a green cube with a circle of the given
 * radius.
 */
using UnityEngine;

public class PickupSpawnSpot : MonoBehaviour 
{
    public float radius = 0;

	public void Start ()
    {
        
	}


    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawCube(transform.position, Vector3.one );
        Debugging.DrawCircleY(transform.position, radius, Color.green, 16);
    }
}
