/*
 * Moves a networked object on the client in a straight line toward a destination sent by RPC, at
 * velocity units per second. A ClientArrived RPC snaps it to its final position and stops the
 * movement.
 */
using UnityEngine;
using uLink;

public class LinearTravelComponent : uLink.MonoBehaviour
{
	public GameObject target;
	public float velocity;
    public bool rayCastToGround;

	private Vector3 destination;
	private bool arrived = false;

	// Use this for initialization
	[RPC]
	void InitialiseClient(Vector3 pos, Vector3 dest)
	{
		transform.position = pos;
		destination = dest;
	}
	
	[RPC]
	void ClientArrived(Vector3 pos)
	{
		transform.position = pos;
		arrived = true;
	}

	// Update is called once per frame
	void Update () {
		if (!arrived)
		{
			transform.position = Vector3.MoveTowards(transform.position, destination, velocity * Time.deltaTime);
		}
	}

}
