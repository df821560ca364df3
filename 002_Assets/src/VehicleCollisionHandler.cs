using UnityEngine;

using WelreLia;

/// <summary>
/// Forwards vehicle collisions to the impact audio handler.
/// </summary>
public class VehicleCollisionHandler : MonoBehaviour
{
    public VehicleAudioImpact impactAudio; //< Audio impact handler

	/// <summary>
	/// Unity physics callback, occurs if we've collided with something in the world.
	/// </summary>
	protected void OnCollisionEnter(Collision other)
	{
		if (impactAudio)
        {
            // The Collision is passed straight through. Layer filtering and cooldowns are handled
            // by VehicleAudioImpact.
            impactAudio.OnImpact(other);
        }
	}

    protected void OnCollisionStay(Collision other)
    {
		if (impactAudio)
        {
            // Scraping
            impactAudio.OnImpactStay(other);
        }
    }
}
