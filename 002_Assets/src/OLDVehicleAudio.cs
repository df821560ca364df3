/*
 * Holds a skid-mark point record and two inspector audio settings, and drives a vehicle's engine,
 * gear, terrain, skid, horn and nitro sounds. Start creates one AudioSource per sound role on this
 * object. It registers them with a Fabric source group when one is found, and volumes then go
 * through that group. Each frame Update reads the gear from the GroundVehicle or its proxy, plays
 * start, stop and shift clips on gear transitions, and sets the gear loop pitch from forward
 * speed. Skid, Horn, Nitro, EndNitro and the CurrentTerrain setter are driven from outside, and a
 * terrain change swaps the drive and skid clips.
 */
using UnityEngine;
using Logging;
using Fabric;

/// <summary>
/// One point of a skid trail; SkidmarkManager keeps these in a ring buffer and joins each one to
/// the point named by m_LastIndex to form a quad.
/// </summary>
public class Skidmark
{
	public Vector3 m_Pos = Vector3.zero;
	public Vector3 m_Normal = Vector3.zero;
	/// <summary>
	/// Sideways unit direction with w set to 1, copied into the mesh tangents.
	/// </summary>
	public Vector4 m_Tangent = Vector4.zero;
	/// <summary>
	/// Strip edge points, half the mark width either side of m_Pos along the tangent direction.
	/// </summary>
	public Vector3 m_PosLeft = Vector3.zero;
	public Vector3 m_PosRight = Vector3.zero;
	/// <summary>
	/// Clamped to 1 or below by AddSkidMark, which rejects negatives; becomes the vertex colour
	/// alpha.
	/// </summary>
	public float m_Intensity;
	/// <summary>
	/// Running mark number of the preceding point in the same trail, not an array slot, and read
	/// modulo the buffer size; -1 marks a trail start.
	/// </summary>
	public int m_LastIndex;

	public Color m_Colour = Color.black;
	
	public Skidmark()
	{
		this.Reset();
	}
	public void Reset()
	{
		m_Pos = Vector3.zero;
		m_Normal = Vector3.zero;
		m_Tangent = Vector4.zero;
		m_PosLeft = Vector3.zero;
		m_PosRight = Vector3.zero;
		m_Intensity = 0.0f;
		m_LastIndex = 0;
		m_Colour = Color.black;
	}
}

/// <summary>
/// Inspector pairing of a clip with the base volume passed to SetVolumeMixed when its source is set
/// up.
/// </summary>
[System.Serializable]
public class AudioPair
{
	[FabricConfigNote(0)]
    public AudioClip m_Sound;
    public float m_Volume = 1;
}
/// <summary>
/// Lookups index m_TerrainAudio by the TerrainType's numeric value and never read m_Type, so
/// entries must be ordered to match the enum.
/// </summary>
[System.Serializable]
public class TerrainAudio
{
    public string name;
    public TerrainType m_Type;
    public AudioPair m_SkidSound;
    public AudioPair m_DriveSound;
}

public class OLDVehicleAudio : MonoBehaviour
{	
	public AudioPair m_ForwardGear;
	public AudioPair m_ReverseGear;
	public AudioPair m_EngineStart;
	public AudioPair m_EngineStop;
	public AudioPair m_GearChange;
	public AudioPair m_Horn;
	public AudioPair m_Nitro;
	public AudioPair m_NitroLoop;
	public AudioPair m_NitroEnd;
	/// <summary>
	/// Scales the 0-to-1 speed ratio into gear loop pitch; for example, 1.5 at a full ratio gives
	/// pitch 1.5.
	/// </summary>
	public float m_PitchAdjust = 1.0f;
	/// <summary>
	/// Upper pitch limit used by SetPitch; Start replaces the default of 3 with the vehicle data's
	/// value when a vehicle or proxy is found.
	/// </summary>
	private float m_MaxPitchAdjust = 3.0f;
	
	public AudioPair m_Idle;
	public TerrainAudio[] m_TerrainAudio;
	
	private AudioSource m_ForwardGearSource;
	private AudioSource m_ReverseGearSource;
	private AudioSource m_EngineStartSource;
	private AudioSource m_EngineStopSource;
	private AudioSource m_GearChangeSource;
	private AudioSource m_SkidSource;
	private AudioSource m_DriveSource;
	private AudioSource m_HornSource;
	private AudioSource m_NitroSource;
	private AudioSource m_NitroLoopSource;
	private AudioSource m_NitroEndSource;
	private AudioSource m_IdleSource;
	
	private GroundVehicle m_Vehicle;
	private GroundVehicleProxy m_VehicleProxy;
	/// <summary>
	/// Gear seen by the last Update, with 0 treated as engine off; it is reset on enable and in the
	/// hangar, so the next non-zero gear replays the engine start.
	/// </summary>
	private int m_PreviousGear;
	private TerrainType m_CurrentTerrain;
	/// <summary>
	/// Last factor given to Skid, kept so UpdateSkidSource can rescale the volume after a terrain
	/// change.
	/// </summary>
	private float m_LastSkidVolumeFactor;

	public Rigidbody m_RigidBody;	
	
	private bool m_IsLocalPlayer;

	/// <summary>
	/// Fabric group that takes these sources' volumes; it is null when the group object isn't
	/// found, and volumes then go straight to each AudioSource.
	/// </summary>
	private AudioSourceGroupComponent m_FabricComponent;

	private void Start ()
	{
		m_IsLocalPlayer = EntityUtils.IsLocalPlayer (gameObject);

		// Only the local player's vehicle uses the first group; every other vehicle goes to the
		// duckable one.
		string groupName = m_IsLocalPlayer ? "Group_VehicleAudio" : "Group_VehicleAudio_Duckable";

		// Inactive children are searched too, so a disabled group object is still found.
		GameObject groupGameObject = GameObjectExtensions.FindChildGameObjectByName (FabricManager.Instance.gameObject, groupName,true/*bInactive*/);

		if (groupGameObject != null)
		{
			m_FabricComponent = groupGameObject.GetComponent<AudioSourceGroupComponent>();
		}

		// Expects the Rigidbody on the parent object; Update does nothing while it is null, and
		// ResetRigidBody can replace it later.
		m_RigidBody = (Rigidbody)transform.parent.GetComponent (typeof(Rigidbody));
		m_Vehicle = (GroundVehicle)gameObject.GetComponentInChildren (typeof(GroundVehicle));
		m_VehicleProxy = (GroundVehicleProxy)gameObject.GetComponentInChildren (typeof(GroundVehicleProxy));
		// A missing vehicle component is only logged; gear then stays 0 in Update, so no engine
		// sounds play, and the distance defaults below are kept.
		if ((m_Vehicle == null) && (m_VehicleProxy == null)) { Logger.Error(GameLog.PLAYER_VEHICLE, "VehicleAudio:Start failed to find GroundVehicle or GroundVehiclProxy component.");	}

		// These defaults are used only when neither vehicle component exists; the idle loop gets a
		// much shorter audible range than the rest.
		float distanceMin = 10.0f;
		float distanceMax = 100.0f;
		float idleDistanceMin = 1.0f;
		float idleDistanceMax = 10.0f;

		if (m_Vehicle)
		{
			distanceMin = m_Vehicle.m_VehicleData.m_AudioMinDistance;
			distanceMax = m_Vehicle.m_VehicleData.m_AudioMaxDistance;
			idleDistanceMin = m_Vehicle.m_VehicleData.m_AudioIdleMinDistance;
			idleDistanceMax = m_Vehicle.m_VehicleData.m_AudioIdleMaxDistance;
			m_MaxPitchAdjust = m_Vehicle.m_VehicleData.m_AudioMaxPitchAdjust;
		}
		else if (m_VehicleProxy)
		{
			distanceMin = m_VehicleProxy.m_VehicleData.m_AudioMinDistance;
			distanceMax = m_VehicleProxy.m_VehicleData.m_AudioMaxDistance;
			idleDistanceMin = m_VehicleProxy.m_VehicleData.m_AudioIdleMinDistance;
			idleDistanceMax = m_VehicleProxy.m_VehicleData.m_AudioIdleMaxDistance;
			m_MaxPitchAdjust = m_VehicleProxy.m_VehicleData.m_AudioMaxPitchAdjust;
		}

		// Every source follows the same setup: loop flag, no play on awake, clip, base volume
		// through the group, stopped, then 3D distance range. The gear, skid, drive, nitro-loop
		// and idle sources loop; the rest are one-shots.
		this.m_ForwardGearSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_ForwardGearSource.loop = true;
		this.m_ForwardGearSource.playOnAwake = false;
		this.m_ForwardGearSource.clip = m_ForwardGear.m_Sound;
		SetVolumeMixed (this.m_ForwardGearSource, m_ForwardGear.m_Volume);
		this.m_ForwardGearSource.Stop ();
		this.m_ForwardGearSource.minDistance = distanceMin;
		this.m_ForwardGearSource.maxDistance = distanceMax;

		this.m_ReverseGearSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_ReverseGearSource.loop = true;
		this.m_ReverseGearSource.playOnAwake = false;
		this.m_ReverseGearSource.clip = m_ReverseGear.m_Sound;
		SetVolumeMixed (this.m_ReverseGearSource, m_ReverseGear.m_Volume);
		this.m_ReverseGearSource.Stop ();
		this.m_ReverseGearSource.minDistance = distanceMin;
		this.m_ReverseGearSource.maxDistance = distanceMax;

		this.m_EngineStartSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_EngineStartSource.loop = false;
		this.m_EngineStartSource.playOnAwake = false;
		this.m_EngineStartSource.clip = m_EngineStart.m_Sound;
		SetVolumeMixed (this.m_EngineStartSource, m_EngineStart.m_Volume);
		this.m_EngineStartSource.Stop ();
		this.m_EngineStartSource.minDistance = distanceMin;
		this.m_EngineStartSource.maxDistance = distanceMax;

		this.m_EngineStopSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_EngineStopSource.loop = false;
		this.m_EngineStopSource.playOnAwake = false;
		this.m_EngineStopSource.clip = m_EngineStop.m_Sound;
		SetVolumeMixed (this.m_EngineStopSource, m_EngineStop.m_Volume);
		this.m_EngineStopSource.Stop ();
		this.m_EngineStopSource.minDistance = distanceMin;
		this.m_EngineStopSource.maxDistance = distanceMax;

		this.m_GearChangeSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_GearChangeSource.loop = false;
		this.m_GearChangeSource.playOnAwake = false;
		this.m_GearChangeSource.clip = m_GearChange.m_Sound;
		SetVolumeMixed (this.m_GearChangeSource, m_GearChange.m_Volume);
		this.m_GearChangeSource.Stop ();
		this.m_GearChangeSource.minDistance = distanceMin;
		this.m_GearChangeSource.maxDistance = distanceMax;

		this.m_SkidSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_SkidSource.loop = true;
		// Indexing entry 0 makes a non-empty m_TerrainAudio a precondition of Start; entry 0's
		// clips stay in use until a terrain change swaps them.
		this.m_SkidSource.clip = m_TerrainAudio [0].m_SkidSound.m_Sound;
		SetVolumeMixed (this.m_SkidSource, 0.0f);
		this.m_SkidSource.Play ();	// Always playing but at zero volume until started skidding
		this.m_SkidSource.minDistance = distanceMin;
		this.m_SkidSource.maxDistance = distanceMax;

		this.m_DriveSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_DriveSource.loop = true;
		this.m_DriveSource.playOnAwake = false;
		this.m_DriveSource.clip = m_TerrainAudio [0].m_DriveSound.m_Sound;
		// Drive volume starts at zero; only UpdateDriveSource sets a terrain volume, on a terrain
		// change or engine start.
		SetVolumeMixed (this.m_DriveSource, 0.0f);
		this.m_DriveSource.Stop ();
		this.m_DriveSource.minDistance = distanceMin;
		this.m_DriveSource.maxDistance = distanceMax;

		this.m_HornSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_HornSource.loop = false;
		this.m_HornSource.playOnAwake = false;
		this.m_HornSource.clip = m_Horn.m_Sound;
		SetVolumeMixed (this.m_HornSource, m_Horn.m_Volume);
		this.m_HornSource.Stop ();
		this.m_HornSource.minDistance = distanceMin;
		this.m_HornSource.maxDistance = distanceMax;

		this.m_NitroSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_NitroSource.loop = false;
		this.m_NitroSource.playOnAwake = false;
		this.m_NitroSource.clip = m_Nitro.m_Sound;
		SetVolumeMixed (this.m_NitroSource, m_Nitro.m_Volume);
		this.m_NitroSource.Stop ();
		this.m_NitroSource.minDistance = distanceMin;
		this.m_NitroSource.maxDistance = distanceMax;

		this.m_NitroLoopSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_NitroLoopSource.loop = true;
		this.m_NitroLoopSource.playOnAwake = false;
		this.m_NitroLoopSource.clip = m_NitroLoop.m_Sound;
		SetVolumeMixed (this.m_NitroLoopSource, m_NitroLoop.m_Volume);
		this.m_NitroLoopSource.Stop ();
		this.m_NitroLoopSource.minDistance = distanceMin;
		this.m_NitroLoopSource.maxDistance = distanceMax;

		this.m_NitroEndSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_NitroEndSource.loop = false;
		this.m_NitroEndSource.playOnAwake = false;
		this.m_NitroEndSource.clip = m_NitroEnd.m_Sound;
		SetVolumeMixed (this.m_NitroEndSource, m_NitroEnd.m_Volume);
		this.m_NitroEndSource.Stop ();
		this.m_NitroEndSource.minDistance = distanceMin;
		this.m_NitroEndSource.maxDistance = distanceMax;

		this.m_IdleSource = (AudioSource)this.gameObject.AddComponent (typeof(AudioSource));
		this.m_IdleSource.loop = true;
		this.m_IdleSource.playOnAwake = false;
		this.m_IdleSource.clip = m_Idle.m_Sound;
		SetVolumeMixed (this.m_IdleSource, m_Idle.m_Volume);
		this.m_IdleSource.Stop ();
		this.m_IdleSource.minDistance = idleDistanceMin;
		this.m_IdleSource.maxDistance = idleDistanceMax;

		// Registration runs after all twelve sources have been added to this object.
		if (m_FabricComponent != null)
		{
			if (m_IsLocalPlayer)
			{
				m_FabricComponent.EnableVolumeMetering();
			}
			
			m_FabricComponent.AddAudioSources(gameObject);
		}
	}

	
	/// <summary>
	/// Unity calls OnEnable before Start on first activation, so m_IdleSource is still null then
	/// and idle starts here only on later re-enables. Resetting m_PreviousGear makes the next
	/// non-zero gear count as an engine start.
	/// </summary>
	public void  OnEnable ()
	{
		m_PreviousGear = 0;
		if (this.m_IdleSource)
		{
			this.m_IdleSource.Play ();
		}
	}
	
	private void Update()
	{
		// In the hangar the movement sounds are silenced and the gear memory is cleared, so
		// leaving it replays the engine start once a gear is engaged. The skid loop is only muted,
		// because Skid changes volume alone and would not restart it.
		if (IGameUI.IsHangarOpen ()) {
			StopAllGearSounds();
			m_DriveSource.Stop ();
			SetVolumeMixed (m_SkidSource, 0.0f);
			m_PreviousGear = 0;
			return;
		}

		if (m_RigidBody == null)
		{
			return;
		}

		
		// Forward speed is the local z component, so sideways sliding doesn't raise the pitch.
		Vector3 localVel = transform.InverseTransformDirection(m_RigidBody.velocity);
		
		// Gear stays 0 when there is no vehicle component, which keeps the whole gear block idle.
		int gear = 0;
		if (m_Vehicle)
		{
			gear = m_Vehicle.CurrentGear;
		}
		else if (m_VehicleProxy)
		{
			gear = m_VehicleProxy.CurrentGear;
		}
		
		bool bGearChanged = false;
		// From 0, the start clip plays and drive audio begins; to 0, the stop clip plays and drive
		// audio stops. Between two non-zero gears the shift clip plays, and only a sign flip
		// (forward to reverse) swaps the gear loop.
		if (gear != m_PreviousGear)
		{
			if (m_PreviousGear == 0)
			{
				EngineStart();
				UpdateDriveSource(gear);
				bGearChanged = true;
			}
			else if (gear == 0)
			{
				EngineStop();
				UpdateDriveSource(gear);
				bGearChanged = true;
			}
			else
			{
				GearChange();
				
				if (Mathf.Sign(m_PreviousGear) != Mathf.Sign(gear))
				{
					bGearChanged = true;
				}
			}
			
			if (bGearChanged)
			{
				// Gear has changed. Stop old gear sounds and start new ones
				StopGearSound(m_PreviousGear);
				// When either side is 0, one of these two calls does nothing, since both ignore
				// gear 0.
				StartGearSound(gear);
			}
		}
		
		if (gear != 0)
		{			
			// gearIndex depends only on direction, not on which gear is engaged: it is one past
			// that direction's gear count, negated in reverse, so 5 forward gears give 6. Pitch
			// therefore ramps once over the speed GetGearSpeed returns for that index.
			int gearIndex = 0;
			if (gear > 0)
			{
				if (m_Vehicle)
				{
					gearIndex = m_Vehicle.GetNumberOfGears (true/*bForward*/) + 1;
				}
				else if (m_VehicleProxy)
				{
					gearIndex = m_VehicleProxy.GetNumberOfGears (true/*bForward*/) + 1;
				}
			}
			else
			{
				if (m_Vehicle)
				{
					gearIndex = -(m_Vehicle.GetNumberOfGears (false/*bForward*/) + 1);
				}
				else if (m_VehicleProxy)
				{
					gearIndex = -(m_VehicleProxy.GetNumberOfGears (false/*bForward*/) + 1);
				}
			}
			
			float upperTopSpeed = 0;
			
			if (m_Vehicle)
			{
				upperTopSpeed = m_Vehicle.GetGearSpeed (gearIndex);
			}
			else if (m_VehicleProxy)
			{
				upperTopSpeed = m_VehicleProxy.GetGearSpeed (gearIndex);
			}
			
			const float kUpperSpeedAdjust = 2;// so we have time to change gear
			upperTopSpeed -= kUpperSpeedAdjust;
			
			float speed = Mathf.Abs(localVel.z);
			
			// For example, a gear speed of 32 becomes 30 after the adjust; a forward speed of 15
			// gives a factor of 0.5, and anything from 30 up gives 1.
			float rpmFactor = Mathf.Clamp01(speed / upperTopSpeed);
			
			float pitch = m_PitchAdjust * rpmFactor;

			// Only the one-shot nitro burst raises the pitch by half; the nitro loop alone does
			// not.
			if (m_NitroSource.isPlaying)
			{
				pitch *= 1.5f;
			}
			
			SetPitch(gear, pitch);
		}
		else if (m_PreviousGear != 0)
		{
			// Reached when the gear has just dropped to 0; the transition above already stopped
			// the old loop, so this only makes sure both loops are off.
			StopAllGearSounds();
		}
		
		m_PreviousGear = gear;
	}

	/// <summary>
	/// Ignored while the shift clip is still playing, so rapid shifts don't restart it.
	/// </summary>
	private void GearChange ()
	{
		if (this.m_GearChangeSource.isPlaying)
		{
			return;
		}
		
		this.m_GearChangeSource.Play ();
	}
	
	/// <summary>
	/// Swaps idle for the start clip; if the start clip is already playing, the whole call is
	/// skipped, idle included.
	/// </summary>
	private void EngineStart ()
	{
		if (this.m_EngineStartSource.isPlaying)
		{
			return;
		}
		
		this.m_EngineStartSource.Play ();
		this.m_IdleSource.Stop ();
	}
	
	/// <summary>
	/// Plays the stop clip and brings idle back; the call is skipped entirely while the stop clip
	/// is still playing.
	/// </summary>
	private void EngineStop ()
	{
		if (this.m_EngineStopSource.isPlaying)
		{
			return;
		}
		
		this.m_EngineStopSource.Play ();
		this.m_IdleSource.Play ();
	}
	
	private void  StopAllGearSounds ()
	{
		this.m_ForwardGearSource.Stop ();
		this.m_ReverseGearSource.Stop ();
	}
	
	/// <summary>
	/// A positive value starts the forward loop, a negative one the reverse loop, and 0 neither;
	/// StopGearSound follows the same rule.
	/// </summary>
	private void  StartGearSound (int a)
	{
		if (a > 0)
		{
			if (!this.m_ForwardGearSource.isPlaying)
			{
				this.m_ForwardGearSource.Play ();
			}
		}
		else if (a < 0)
		{
			if (!this.m_ReverseGearSource.isPlaying)
			{
				this.m_ReverseGearSource.Play ();
			}
		}
	}
	
	private void  StopGearSound (int a)
	{
		if (a > 0)
		{
			if (this.m_ForwardGearSource.isPlaying)
			{
				this.m_ForwardGearSource.Stop ();
			}
		}
		else if (a < 0)
		{
			if (this.m_ReverseGearSource.isPlaying)
			{
				this.m_ReverseGearSource.Stop ();
			}
		}
	}
	
	/// <summary>
	/// Only an upper clamp is applied: with m_MaxPitchAdjust at 3, a request of 4.5 becomes 3. Gear
	/// 0 changes neither loop.
	/// </summary>
	private void  SetPitch (int a, float p)
	{
		if (p > this.m_MaxPitchAdjust)
		{
			p = this.m_MaxPitchAdjust;
		}
		
		if (a > 0)
		{
			this.m_ForwardGearSource.pitch = p;
		}
		else if (a < 0)
		{
			this.m_ReverseGearSource.pitch = p;
		}
	}
	
	/// <summary>
	/// a turns skidding on or off, and f scales the volume as (f + 0.3) times the terrain's skid
	/// volume, clamped to 0..1. For example, f 0.5 with volume 1 gives 0.8, and f 0 still gives
	/// 0.3. Only the volume changes here; the clip is swapped by UpdateSkidSource, and a terrain
	/// with no skid clip mutes the loop.
	/// </summary>
	public void  Skid (bool a, float f)
	{
		if (this.m_SkidSource)
		{
			if (a)
			{
				if (m_CurrentTerrain < (TerrainType)m_TerrainAudio.Length && m_TerrainAudio[(int)m_CurrentTerrain].m_SkidSound.m_Sound != null)
				{
					SetVolumeMixed (this.m_SkidSource, Mathf.Clamp01((f+0.3f) * m_TerrainAudio[(int)m_CurrentTerrain].m_SkidSound.m_Volume));
				}
				else
				{
					SetVolumeMixed (this.m_SkidSource, 0.0f);
				}
				
				// The factor is kept even when the loop is muted, so a later terrain change can
				// reapply it.
				m_LastSkidVolumeFactor = f;
			}
			else
			{
				SetVolumeMixed (this.m_SkidSource, 0.0f);
				m_LastSkidVolumeFactor = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// One-shot; presses while it plays are ignored.
	/// </summary>
	public void  Horn ()
	{
		if (this.m_HornSource.isPlaying)
		{
			return;
		}
		
		this.m_HornSource.Play ();
	}
	
	/// <summary>
	/// Ignored while the burst is still playing; otherwise the forward gear loop stops and the
	/// burst and the nitro loop start together.
	/// </summary>
	public void  Nitro ()
	{
		if (this.m_NitroSource == null)
		{
			return;
		}
		
		if (this.m_NitroSource.isPlaying)
		{
			return;
		}
		
		this.m_ForwardGearSource.Stop ();
		
		this.m_NitroSource.Play ();
		this.m_NitroLoopSource.Play ();
	}
	
	/// <summary>
	/// Stops both nitro clips, plays the end clip unless it is already playing, and restarts the
	/// forward loop that Nitro stopped.
	/// </summary>
	public void  EndNitro ()
	{
		if (this.m_NitroSource == null)
		{
			return;
		}
		
		if (this.m_NitroSource.isPlaying)
		{
			this.m_NitroSource.Stop ();
		}
		
		if (this.m_NitroLoopSource.isPlaying)
		{
			this.m_NitroLoopSource.Stop ();
		}
		
		if (!this.m_NitroEndSource.isPlaying)
		{
			this.m_NitroEndSource.Play ();
		}
		
		if (!this.m_ForwardGearSource.isPlaying)
		{
			this.m_ForwardGearSource.Play ();
		}
	}
	
	
	/// <summary>
	/// Restarts the drive loop for the current terrain, and gear 0 leaves it stopped. Without a
	/// drive clip for the terrain, the previous clip and volume are replayed; at first that is
	/// entry 0's clip at the zero volume set in Start.
	/// </summary>
	private void UpdateDriveSource (int gear)
	{
		if (m_DriveSource.isPlaying)
		{
			m_DriveSource.Stop();
		}
		
		if (gear == 0)
		{
			return;
		}
		
		
		if (m_CurrentTerrain < (TerrainType)m_TerrainAudio.Length && m_TerrainAudio[(int)m_CurrentTerrain].m_DriveSound.m_Sound != null)
		{
			m_DriveSource.clip = m_TerrainAudio[(int)m_CurrentTerrain].m_DriveSound.m_Sound;
			SetVolumeMixed (this.m_DriveSource, m_TerrainAudio[(int)m_CurrentTerrain].m_DriveSound.m_Volume);
		}
		m_DriveSource.Play();
	}
	
	/// <summary>
	/// Swaps the skid loop to the current terrain's clip and restarts it. The volume is rescaled
	/// from m_LastSkidVolumeFactor only if the loop was audible, so a muted loop stays muted. A
	/// terrain without a skid clip leaves the loop stopped, and Skid won't restart it until a
	/// terrain with one is set.
	/// </summary>
	private void UpdateSkidSource ()
	{
		if (m_SkidSource.isPlaying)
		{
			m_SkidSource.Stop();
		}
		
		if (m_CurrentTerrain < (TerrainType)m_TerrainAudio.Length && m_TerrainAudio[(int)m_CurrentTerrain].m_SkidSound.m_Sound != null)
		{
			m_SkidSource.clip = m_TerrainAudio[(int)m_CurrentTerrain].m_SkidSound.m_Sound;
			if (GetVolumeUnmixed(m_SkidSource) != 0)
			{
				SetVolumeMixed(m_SkidSource, Mathf.Clamp01((m_LastSkidVolumeFactor + 0.3f) * m_TerrainAudio[(int)m_CurrentTerrain].m_SkidSound.m_Volume));
			}
			
			m_SkidSource.Play();
		}
	}

	/// <summary>
	/// Setting the same terrain does nothing; a new one restarts drive audio for the gear Update
	/// last saw and swaps the skid clip.
	/// </summary>
	public TerrainType CurrentTerrain
	{
		get{
				return m_CurrentTerrain;
			}
		set {
				if (value != m_CurrentTerrain)
				{
					m_CurrentTerrain = value;	
					UpdateDriveSource(m_PreviousGear);
					UpdateSkidSource();
				}
			}
	}
	
	// Allow us to reset Rigid body mid session.
	public void ResetRigidBody( Rigidbody rb )
	{
		// Update skips all gear audio while this is null.
		m_RigidBody = rb;
	}

	/// <summary>
	/// A null source is ignored. With a Fabric group the volume goes through it; otherwise it is
	/// written straight to the source.
	/// </summary>
	protected void SetVolumeMixed(AudioSource s, float volume)
	{
		if (s == null)
		{
			return;
		}

		if (m_FabricComponent != null)
		{
			m_FabricComponent.SetAudioSourceVolume(s, volume);
		}
		else
		{
			s.volume = volume;
		}
	}

	/// <summary>
	/// Reads through the same path SetVolumeMixed writes to, which lets UpdateSkidSource tell
	/// whether the skid loop was muted.
	/// </summary>
	protected float GetVolumeUnmixed(AudioSource s)
	{
		if (m_FabricComponent != null)
		{
			return m_FabricComponent.GetAudioSourceVolumeUnmixed(s);
		}
		else
		{
			return s.volume;
		}
	}

	/// <summary>
	/// Undoes the registration made in Start.
	/// </summary>
	protected void OnDestroy()
	{
		if (m_FabricComponent != null)
		{
			m_FabricComponent.RemoveAudioSources(gameObject);
		}
	}
}
