using UnityEngine;
using System.Collections.Generic;
using WelreLia;

/// <summary>
/// Plays audio for vehicle impacts.
/// </summary>
public class VehicleAudioImpact : MonoBehaviour
{
	/// <summary>
	/// A zero on any of these intervals still blocks a second sound in the same frame, because the
	/// checks use "&lt;=" against a time difference that is zero within one frame.
	/// </summary>
	public float minImpactInterval = 0.5f;
	public float minSuspensionInterval = 0.5f;
	public float minLandingInterval = 0.25f;
	public float minScrapeVelocity = 3.0f;

	[System.Serializable]
	public class VehicleAudioImpactSound
	{
		public string triggerName;
		public int triggerData = -1;
		public string fabricEventName;
	}
	
	// Sounds
	public VehicleAudioImpactSound[] sounds;
	/// <summary>
	/// Keyed by triggerName. Each list keeps the inspector order of the sounds array, and
	/// GetRandomSound depends on that order for its fallback.
	/// </summary>
	private Dictionary<string, List<VehicleAudioImpactSound>> soundLookup;

	public SurfaceTypes surfaceTypes;

	// Delay for various impacts.
	protected float lastCarImpactSoundTime;
	protected float lastWorldImpactSoundTime;
	protected float lastSuspensionSoundTime;
	protected float lastLandingSoundTime;

	protected Rigidbody vehicleRigidBody;

	protected VehicleAudioImpactSound scrapeSound;
	protected float lastScrapeTime;
	protected int layersToIgnore;

	void Awake()
	{
		int playerBoundaryLayer = LayerMask.NameToLayer("PlayerBoundary");
		if (playerBoundaryLayer >= 0)
		{
			// The mask bit is set only when the layer exists. Otherwise NameToLayer returns -1,
			// and -1 & 31 would set bit 31.
			layersToIgnore |= (1 << (LayerMask.NameToLayer("PlayerBoundary") & 31));
		}
        

        // Place sounds into a dictionary for faster lookup
		soundLookup = new Dictionary<string, List<VehicleAudioImpactSound>>(10);
        // Awake throws if sounds is null or any triggerName is null, since a null dictionary key
        // is rejected.
        foreach (VehicleAudioImpactSound sound in sounds)
		{
            if(soundLookup.ContainsKey(sound.triggerName))
            {
                soundLookup[sound.triggerName].Add(sound);
            }
            else
            {
                List<VehicleAudioImpactSound> newList = new List<VehicleAudioImpactSound>(1);
                newList.Add(sound);
                soundLookup.Add(sound.triggerName, newList);
            }
		}
	}
	
	void OnEnable()
	{
		// Zero means "never played", so the first impact after enabling skips the interval check.
		// A sound played at exactly Time.time 0 gets no cooldown either.
		lastCarImpactSoundTime = 0;
		lastWorldImpactSoundTime = 0;
		lastSuspensionSoundTime = 0;
		lastLandingSoundTime = 0;
	}
	
	void OnDisable()
	{
		if(scrapeSound != null)
        {
            // The scrape loop is stopped here, because Update no longer runs to stop it once the
            // component is disabled.
            AudioManager.PostEvent(scrapeSound.fabricEventName, Fabric.ActionType.StopSound, gameObject);
			scrapeSound = null;
        }
	}
	
    void Update()
	{
		// OnCollisionStay refreshes lastScrapeTime on every physics step while scraping. A gap of
		// more than 0.1 s means contact has ended, so the loop is stopped.
		if (scrapeSound != null && Time.time - lastScrapeTime > 0.1f)
		{
            AudioManager.PostEvent(scrapeSound.fabricEventName, Fabric.ActionType.StopSound, gameObject);
			scrapeSound = null;
		}
	}
	
    public void OnImpact(Collision col)
    {
			if(col.contacts.Length <= 0)
				return;
		
        float impactForce = col.relativeVelocity.magnitude;
        // Bit test on the other collider's layer. The shift binds tighter than &, so this reads as
        // (1 << layer) & layersToIgnore.
        if((1 << col.collider.gameObject.layer & layersToIgnore) != 0)
            return;

        CharacterController character = col.collider.gameObject.GetComponentInParents<CharacterController>(true);
        if(character != null)
        {
            // Hit a character: physics low priority version
            CarHit(impactForce);
        }
		else
		{
			// Determine what we hit: a wheel or the world
			foreach(ContactPoint contactPoint in col.contacts)
			{
				// Whichever collider of the pair is not col.collider is taken as our own. A
				// WheelCollider here means the wheels touched down, not the body.
				Collider collider = contactPoint.thisCollider == col.collider ? contactPoint.otherCollider : contactPoint.thisCollider;
				if(collider is WheelCollider)
				{
                    // Only the vertical part of the relative velocity drives landing and
                    // suspension. For example, a relative velocity of (10, -25, 0) gives 25, which
                    // plays land_medium.
                    float impactVelocity = Mathf.Abs(col.relativeVelocity.y);
                    Landed(impactVelocity, GetCollisionTerrainType(col));
                    Suspension(impactVelocity);
				}
                else if (col.collider.gameObject.GetComponentInParents<PhysicsObject>(true) != null || col.collider.gameObject.GetComponentInParents<OnImpact>(true) != null)
				{
					// We have hit a physics object, treat differently
					WorldHit(impactForce, SurfaceType.NoSurface);
				}
				else
				{
					WorldHit(impactForce, GetCollisionTerrainType(col));
				}
			}
		}
    }

	public void OnImpactStay(Collision col)
	{
		if(col.contacts.Length <= 0)
			return;

        // This throws if ResetRigidBody has not been called yet, because vehicleRigidBody is only
        // assigned there.
        float speed = vehicleRigidBody.velocity.magnitude;
        if (speed <= minScrapeVelocity)
            return;

        // Do a few fast checks to make sure we didn't hit a wheel and that the object is not a physics object
        if((1 << col.collider.gameObject.layer & layersToIgnore) != 0)
            return;

        if (col.collider.gameObject.GetComponentInParents<PhysicsObject>(true) != null)
            return;

        foreach (ContactPoint contactPoint in col.contacts)
        {
            // Any wheel contact cancels the scrape for the whole collision, so ordinary driving on
            // wheels never scrapes.
            if (contactPoint.thisCollider is WheelCollider || contactPoint.otherCollider is WheelCollider)
                return;
        }

        Scrape(col);
    }

    protected void CarHit(float impactForce)
	{
        // Require a time delay between sounds
        if (lastCarImpactSoundTime != 0.0f && Time.time - lastCarImpactSoundTime <= minImpactInterval)
			return;

		lastCarImpactSoundTime = Time.time;

		// Determine the intensity of the impact and play corresponding sound
		if (impactForce > 40.0f)
		{
            PlayImpactSound("impact_heavy");
		}
		else if (impactForce > 20.0f)
		{
            PlayImpactSound("impact_medium");
		}
		else if (impactForce > 2.0f)
		{
            PlayImpactSound("impact_light");
		}
	}
	
    protected void WorldHit(float impactForce, SurfaceType terrainType)
	{
		// Require a time delay between sounds
		if (lastWorldImpactSoundTime != 0.0f && Time.time - lastWorldImpactSoundTime <= minImpactInterval)
			return;

		lastWorldImpactSoundTime = Time.time;
		
		// Determine the intensity of the impact and play corresponding sound
        if (impactForce > 40.0f)
        {
            PlayImpactSound("impact_heavy");
        }
        else if (impactForce > 20.0f)
        {
            PlayImpactSound("impact_medium");
        }
        else if (impactForce > 2.0f)
        {
            PlayImpactSound("impact_light");
        }

        // The surface sound plays alongside the intensity sound. Its trigger name is the
        // SurfaceType enum name, such as NoSurface for physics objects.
        PlayImpactSound(terrainType.ToString());
    }

    protected void Landed(float impactForce, SurfaceType terrainType)
	{
        // Require a time delay between sounds
		if (lastLandingSoundTime != 0.0f && Time.time - lastLandingSoundTime <= minLandingInterval)
			return;

        // Ignore small forces
        if (impactForce < 5.0f)
            return;

        // Every landing of 5 or more plays a sound, land_light included. This differs from
        // impacts, which stay silent at 2 or below.
        lastLandingSoundTime = Time.time;
		
		// Determine the intensity of the impact and play corresponding sound
        if (impactForce > 40.0f)
        {
            PlayImpactSound("land_heavy");
        }
        else if (impactForce > 20.0f)
        {
            PlayImpactSound("land_medium");
        }
        else
        {
            PlayImpactSound("land_light");
        }

        PlayImpactSound(terrainType.ToString());
    }

    protected void Suspension(float impactForce)
	{
        // Require a time delay between sounds
        if (lastSuspensionSoundTime != 0.0f && Time.time - lastSuspensionSoundTime <= minSuspensionInterval)
            return;

        // Ignore small forces
        if (impactForce < 0.1f)
            return;

        lastSuspensionSoundTime = Time.time;

		PlayImpactSound("suspension");
	}
	
	protected void Scrape(Collision collision)
	{
		lastScrapeTime = Time.time;
		
		// If the sound is already playing, simply update the time since we last scraped.
		// If the sound is not playing, play the sound.
		if (scrapeSound == null)
			scrapeSound = PlayImpactSound("scrape");
	}

    protected VehicleAudioImpactSound PlayImpactSound(string trigger, int triggerValue = -1)
	{
		// Find the sound that is defined by triggerName and triggerData, if not found play a random sound based on trigger.
		VehicleAudioImpactSound sound = GetRandomSound(trigger, triggerValue);
		// The matched sound is still returned when fabricEventName is empty. In that case
		// scrapeSound becomes non-null with nothing playing.
		if (sound != null && !string.IsNullOrEmpty(sound.fabricEventName))
        {
            // For vehicles, we do not need to push the event ID back to the worlds as we can assume vehicles are tangible and clientside
            AudioManager.PostEvent(sound.fabricEventName, gameObject);
        }
		return sound;
	}

    protected VehicleAudioImpactSound GetRandomSound(string triggerName, int triggerValue = -1)
    {
        List<VehicleAudioImpactSound> sounds;
        if (soundLookup.TryGetValue(triggerName, out sounds))
        {
            // Pick a random index until we find the sound matching the arguments or pick the last sound in the list
            int soundCount = sounds.Count;
            // With one entry, idx stays 0 and Random.Range is skipped.
            int idx = soundCount - 1;
            if(idx > 0)
            {
                // The start index is random in [0, Count). Scanning wraps from there, and if no
                // triggerData matches, the entry reached on the last pass is returned. For
                // example, with 3 sounds starting at index 2 and no match, it returns index 1.
                idx = UnityEngine.Random.Range(0, sounds.Count);
            }
            for (int i = 0; i < soundCount; i++)
            {
                if (sounds[idx].triggerData == triggerValue || i == soundCount - 1)
                    return sounds[idx];
                
                // Look for a match from the random index
                if(++idx == soundCount)
                    idx = 0;
            }
        }
        return null;
    }
	
	protected SurfaceType GetCollisionTerrainType(Collision collision)
	{
		GameObject collisionGameObject = collision.collider.gameObject;
		Texture maintexture = null;
		if(collisionGameObject)
		{
			if(collisionGameObject.GetComponent<Terrain>())
			{
				// Terrain has no single material texture, so the texture is sampled at the first
				// contact point, which OnImpact guarantees exists.
				Vector3 pointOfCollision = collision.contacts[0].point;
				maintexture = TerrainTextureHelper.GetMainTexture(pointOfCollision, collisionGameObject.GetComponent<Terrain>());
			}
			else if(null != collisionGameObject.renderer)
			{
				// Accessing renderer.material creates a per-object material instance.
				maintexture = collisionGameObject.renderer.material.mainTexture;
			}
		}
		
		//Get surface type from texture
		return surfaceTypes.GetSurfaceType( maintexture );
	}

	public void ResetRigidBody(Rigidbody rigidbody)
	{
		vehicleRigidBody = rigidbody;
	}
}
