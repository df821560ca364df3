/*
 * Marks a spot that NPCs spawn from, holding its leash point, patrol route, NPC list, spawn
 * interval range and role flags for other code to read. Position, facing and spawn radius are read
 * live from the transform and its collider.
 */
using UnityEngine;
using System.Collections.Generic;
using WelreLia;
public class NpcSpawnSpot : MonoBehaviour {

	public GameObject leashPoint;
	public Route patrolRoute;
	public List<NPC> npcs;

    public float spawnIntervalMin = 0.5f;
    public float spawnIntervalMax = 1.5f;

    public RoleFlags spawnFlags = RoleFlags.DefaultFlags;
	/// <summary>
	/// Uses 80% of half the collider's world width on x, so a collider 10 units wide gives 10 / 2 *
	/// 0.8 = 4; it needs a collider on this object.
	/// </summary>
	public float spawnRadius
	{
		get
		{
			return transform.collider.bounds.size.x/2f * 0.8f;
		}
	}	

	public Vector3 position {
		get
		{
			return transform.position;
		}
	}

	public float yRotation {
		get
		{
			return transform.eulerAngles.y;
		}
	}

	// Use this for initialization
	public void Start () {	
	}	


	public override string ToString ()
	{
		return position.ToString ();
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
        // The cube is drawn in local space, so it follows the spot's rotation and scale.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
		Debugging.DrawArrow(transform.position, transform.position + transform.forward * 3, Color.blue, 16f);
		
		if(leashPoint != null)
		{
			Debug.DrawLine(transform.position, leashPoint.transform.position, Color.cyan);
			Debug.DrawLine(transform.position + Vector3.up, leashPoint.transform.position + Vector3.up, Color.cyan);
			Debug.DrawLine(transform.position - Vector3.up, leashPoint.transform.position - Vector3.up, Color.cyan);
		}
		
			
	}
	
	
}
