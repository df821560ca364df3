using UnityEngine;
using System.Collections;
using Logging;

public class ParabolicTravelComponent : uLink.MonoBehaviour
{
    public float speedMultiplierMin = 0;
    public float speedMultiplierMax = 0;
    /// <summary>
    /// Uses the gravity magnitude because the simulation subtracts it itself.
    /// </summary>
    private float gravity;
    private Vector3 destination;

    void Awake()
    {
        gravity = Mathf.Abs(Physics.gravity.y);
    }
	
	[RPC] private void InitialiseClient(float elevation, Vector3 position, Vector3 destination, float speedMultiplier)
	{
		transform.position = position;
		this.destination = destination;
		
		StartCoroutine(SimulateProjectile(elevation, this.destination, speedMultiplier));
	}
	
	[RPC] private void ClientArrived(Vector3 pos)
	{
		transform.position = pos;
	}
    
    IEnumerator SimulateProjectile(float elevation, Vector3 destination, float speedMultiplier)
    {
        float travelTime = CalculateTravelTime(elevation, destination);
        float distance = Vector3.Distance(new Vector3(transform.position.x, destination.y, transform.position.z), destination);
        float velocity = GetVelocity(distance, elevation);
        float velocityY = GetVelocityY(elevation, velocity);
        float velocityZ = GetVelocityZ(elevation, velocity);
        // Spreads the height difference between start and destination evenly over the flight, so
        // uneven ground still ends at the target height.
        float directlineY = (destination.y - transform.position.y) / travelTime;

        // Faces the destination horizontally only, so Translate's z axis is the travel direction.
        transform.rotation = Quaternion.LookRotation(new Vector3(destination.x, transform.position.y, destination.z) - transform.position);
 
        float progress = 0;
        while (progress < travelTime)
        {
            // The Y step is launch speed minus gravity times elapsed time, plus the straight-line
            // climb. All terms scale with speedMultiplier.
            transform.Translate(0,
                                (velocityY - gravity * progress + directlineY) * Time.deltaTime * speedMultiplier,
                                (velocityZ) * Time.deltaTime * speedMultiplier);

            // Progress is simulated time. A multiplier of 2 finishes the same arc in half the real
            // time.
            progress += Time.deltaTime * speedMultiplier;
           
            yield return null;
        }
    }

    /// <summary>
    /// This calculates the projectile travelTime so that the y and z axis and overall position/velocity can be determined;
    /// </summary>
    float CalculateTravelTime(float elevation, Vector3 destination)
    {
        float distance = Vector3.Distance(new Vector3(transform.position.x, destination.y, transform.position.z), destination);
        float velocity = GetVelocity(distance, elevation);
        float velocityZ = GetVelocityZ(elevation, velocity);
        // An elevation of 0 or 90 degrees makes velocityZ or the sine zero, so the division blows
        // up.
        return distance / velocityZ;
    }

    /// <summary>
    /// The velocity of the projectile based off distance and the elevation...
    /// </summary>
    float GetVelocity(float distance, float elevation)
    {
        // Range formula R = v²·sin(2θ)/g solved for v². The result is squared speed, which is why
        // the callers take its square root.
        return distance / (Mathf.Sin((2 * elevation) * Mathf.Deg2Rad) / gravity);
    }

    /// <summary>
    /// this calculates the velocity that the projectile will need in the y axis based off the angle and velocity.
    /// </summary>
    float GetVelocityY(float elevation, float velocity)
    {
        return Mathf.Sqrt(velocity) * Mathf.Sin(elevation * Mathf.Deg2Rad);
    }

    /// <summary>
    /// This calculates the velocity that the projectile will need in the z and x(gameplay is only 2d) axes based off the angle and velocity.
    /// </summary>
    float GetVelocityZ(float elevation, float velocity)
    {
        return Mathf.Sqrt(velocity) * Mathf.Cos(elevation * Mathf.Deg2Rad);
    }
	
}
