/*
 * Drives a vehicle's audio from its physics and gear state. Start picks the audio group for local
 * or other players, finds the Rigidbody and the GroundVehicle or its proxy, and links this
 * object's DynamicAudioClips to the group. Each Update derives a speed factor from forward
 * velocity against a gear speed and feeds it to every DynamicAudioClip. It also smooths that
 * factor for the terrain loop's volume and pitch curves, and starts or stops the engine and
 * surface loops on shifts into or out of neutral. Engine, horn, nitro, surface and skid sounds are
 * named events posted on this GameObject.
 */
using UnityEngine;
using Fabric;

public class VehicleAudio : MonoBehaviour
{
	[System.Serializable]
	public class FabricAudio
	{
		/// <summary>
		/// A null or empty name makes Play, Stop, IsPlaying and the Set helpers do nothing for this
		/// entry.
		/// </summary>
		public string m_EventName;
	}
	public FabricAudio m_EngineStart;
	public FabricAudio m_EngineStop;
	public FabricAudio m_Horn;
	public FabricAudio m_Nitro;
	public FabricAudio m_NitroLoop;
	public FabricAudio m_NitroEnd;

	[System.Serializable]
	public class TerrainAudio
	{
		public string name;
		public GroundDefinition.TerrainType m_Type;
		public FabricAudio m_SkidSound;
		public FabricAudio m_DriveSound;
	}
	
	/// <summary>
	/// Indexed by the integer value of GroundDefinition.TerrainType, so entry order must follow
	/// that enum; a terrain value outside the array has no terrain audio.
	/// </summary>
	public TerrainAudio[] m_TerrainAudio;
	
	public float m_EngineVolume = 1.0f;
	/// <summary>
	/// Scales how far the nitro loop's pitch rises above 1 as nitro remains; see UpdateNitro.
	/// </summary>
	public float m_NitroPitchAdjust = 1.5f;	
	
	[SerializeField]
	public CustomCurve m_TerrainAudioVolumeCurve;
	[SerializeField]
	public CustomCurve m_TerrainAudioPitchCurve;
	[SerializeField]
	public CustomCurve m_TerrainAudioVolumeCurveDown;
	[SerializeField]
	public CustomCurve m_TerrainAudioPitchCurveDown;
	public bool m_EnableNitroUpInterpRate = false;
	/// <summary>
	/// Per-second lerp rates used when the smoothed surface factors chase the speed factor upward
	/// or downward.
	/// </summary>
	public float m_SurfacesVolumeUpInterpRate = 0.5f;
	public float m_SurfacesVolumeDownInterpRate = 0.5f;
	public float m_SurfacesPitchUpInterpRate = 0.5f;
	public float m_SurfacesPitchDownInterpRate = 0.5f;
	
	/// <summary>
	/// Forward speed divided by the reference gear speed, negated in reverse gears.
	/// </summary>
	private float m_fSpeedFactor;
	private float m_fSmoothedSurfacesVolumeFactor;
	private float m_fSmoothedSurfacesPitchFactor;
	
	public float EngineSpeedFactor
	{
		get
		{
			return m_fSpeedFactor;
		}
		private set
		{
			m_fSpeedFactor = value;
		}
	}
	
	public float SmoothedSurfacesVolumeFactor
	{
		get
		{
			return m_fSmoothedSurfacesVolumeFactor;
		}
		private set
		{
			m_fSmoothedSurfacesVolumeFactor = value;
		}
	}
	
	public float SmoothedSurfacesPitchFactor
	{
		get
		{
			return m_fSmoothedSurfacesPitchFactor;
		}
		private set
		{
			m_fSmoothedSurfacesPitchFactor = value;
		}
	}
	
	public float SurfaceVolume
	{
		get
		{
			return m_LastSurfaceVolumeFactor;
		}
	}
	
	public float SurfacePitch
	{
		get
		{
			return m_LastSurfacePitch;
		}
	}
	
	private GroundVehicle m_Vehicle;
	private GroundVehicleProxy m_VehicleProxy;
	
	private int m_PreviousGear;
	
	private bool m_IdleEngineStopPosted = false;
	
	private GroundDefinition.TerrainType m_CurrentTerrain;
	
	/// <summary>
	/// Last volume and pitch given to the surface loop, reapplied when a new loop starts so that a
	/// terrain change keeps the current levels.
	/// </summary>
	private float m_LastSurfaceVolumeFactor = 1.0f;
	private float m_LastSurfacePitch = 1.0f;
	    
	/// <summary>
	/// Skid timing: a skid cannot restart until m_MinSkidInterval seconds after it stopped, and
	/// cannot stop until m_MinSkidDuration seconds after the last accepted skid call.
	/// </summary>
	private float m_LastSkidVolumeFactor = 0.0f;
    private float m_LastSkidPlayTime = 0.0f;
	private float m_LastSkidStopTime = 0.0f;
	public float m_MinSkidDuration = 0.1f;
	public float m_MinSkidInterval = 0.25f;
	
	public Rigidbody m_RigidBody;
	
	private bool m_IsLocalPlayer;

	private AudioSourceGroupComponent m_FabricComponent = null;

	private VehicleAudioImpact m_ImpactAudio;
	
	/// <summary>
	/// Event currently running as the surface or skid loop, or null; used to stop it and to avoid
	/// restarting the same event.
	/// </summary>
	private FabricAudio m_CurrentSurfaceLoop = null;
	private FabricAudio m_CurrentSkidLoop = null;

	/// <summary>
	/// One Event object is reused by SetVolume, SetPitch and SetTime, each overwriting its fields
	/// before posting.
	/// </summary>
	private Fabric.Event m_FabricEvent = new Fabric.Event();
	
	[System.NonSerialized]
	public bool m_DisableUpdates = false;

	// Use this for initialization
	
	void Start()
	{
		m_IsLocalPlayer = ReferenceExtensions.IsLocalPlayer(this.gameObject);
		
		// The local player's vehicle uses Group_VehicleAudio and also gets volume metering below;
		// every other vehicle uses Group_VehicleAudio_Duckable.
		string VehicleGroupName = m_IsLocalPlayer ? "Group_VehicleAudio" : "Group_VehicleAudio_Duckable";
		GameObject VehicleAudioGroup = GameObjectExtensions.FindChildGameObjectByName(FabricManager.Instance.gameObject, VehicleGroupName);
		if (VehicleAudioGroup != null)
		{
			m_FabricComponent = VehicleAudioGroup.GetComponent<AudioSourceGroupComponent>();
		}

		m_RigidBody = GameObjectExtensions.GetComponentInParents<Rigidbody>(this.gameObject);
		
		m_Vehicle = GameObjectExtensions.GetComponentInParentsOrChildren<GroundVehicle>(this.gameObject);
		m_VehicleProxy = GameObjectExtensions.GetComponentInParentsOrChildren<GroundVehicleProxy>(this.gameObject);

		if(m_Vehicle == null && m_VehicleProxy == null)
		{
			UnityEngine.Debug.LogError("VehicleAudio:Start failed to find GroundVehicle or GroundVehicleProxy component.");
		}
		
		m_ImpactAudio = GetComponent<VehicleAudioImpact>();
		// Start expects a VehicleAudioImpact component on this same GameObject.
		m_ImpactAudio.ResetRigidBody(m_RigidBody);
		
		if (m_FabricComponent != null)
		{
			if( m_IsLocalPlayer )
			{
				m_FabricComponent.EnableVolumeMetering();
			}
			
			m_FabricComponent.AddAudioSources(this.gameObject);
			
			// Every DynamicAudioClip on this object gets m_EngineVolume as its base volume and the
			// group reference.
			System.Array DynamicClips = this.gameObject.GetComponents<DynamicAudioClip>();
			foreach(DynamicAudioClip curDynamicClip in DynamicClips)
			{
				curDynamicClip.SetBaseVolumeFactor(m_EngineVolume);
				curDynamicClip.SetFabricComponent(m_FabricComponent);
			}

			// TriggerAudio_CustomCurve reads this link to register its AudioSources with the same
			// group.
			AudioSourceGroupLink NewLinkComponent = this.gameObject.AddComponent<AudioSourceGroupLink>();
			NewLinkComponent.LinkedComponent = m_FabricComponent;	
		}
	}

	// Update is called once per frame
	void Update()
	{
		// While the hangar is open or no Rigidbody is known, the engine-stop event is posted once
		// per idle stretch and both loops are silenced. The flag is cleared on the next active
		// frame, so a later idle stretch posts the stop again.
		if(IGameUI.IsHangarOpen() || m_RigidBody == null )
		{
			if(!m_IdleEngineStopPosted)
			{
				EngineStop();
				m_IdleEngineStopPosted = true;
			}
			StopSurfaceSource();
			StopSkidSource();

			return;
		}

		m_IdleEngineStopPosted = false;

		m_CurrentTerrain = this.CurrentTerrain;

		// Interpolate the smoothed terrain-type audio mixes.
		m_fSmoothedSurfacesVolumeFactor = Mathf.Lerp(
				m_fSmoothedSurfacesVolumeFactor, m_fSpeedFactor,
				(m_fSpeedFactor > m_fSmoothedSurfacesVolumeFactor ?
						m_SurfacesVolumeUpInterpRate : m_SurfacesVolumeDownInterpRate)
				* Time.deltaTime);
		// Both smoothers move rate × deltaTime of the remaining gap per frame, using the up rate
		// when speed is above the smoothed value. At rate 0.5 and 60 fps that is about 0.83% of
		// the gap each frame.
		m_fSmoothedSurfacesPitchFactor = Mathf.Lerp(
				m_fSmoothedSurfacesPitchFactor, m_fSpeedFactor,
				(m_fSpeedFactor > m_fSmoothedSurfacesPitchFactor ?
						m_SurfacesPitchUpInterpRate : m_SurfacesPitchDownInterpRate)
				* Time.deltaTime);

		// Velocity in this object's local space, so z is speed along its own forward axis.
		Vector3 localVelocity = transform.InverseTransformDirection(m_RigidBody.velocity);

		int currentGear = 0;
		if(m_Vehicle)
		{
			currentGear = m_Vehicle.CurrentGear;
		}
		else if(m_VehicleProxy)
		{
			currentGear = m_VehicleProxy.CurrentGear;
		}

		// Start / stop the engine-sound loops and surface loop when moving 
		// between neutral and an actual gear.
		if(currentGear != m_PreviousGear)
		{
			// A shift between two non-zero gears, such as 2 to 3, matches neither branch and
			// leaves the loops as they are.
			if(m_PreviousGear == 0)
			{
				// we just went from Neutral gear to an actual gear
				EngineStart();
				UpdateSurfaceSource();
			}
			else if(currentGear == 0)
			{
				// we just went from an actual gear to Neutral gear
				EngineStop();
				StopSurfaceSource();
			}
		}

		// z component holds forward velocity, 'forwardness'
		float gearUpSpeed = 0.0f;
		float throttle = 0.0f;
		int numGears = 4;

		float absForwardness = Mathf.Abs(localVelocity.z);
		
		if(m_Vehicle)
		{
			numGears = m_Vehicle.GetNumberOfGears(true);
			// The speed returned for gear number numGears is the divisor for the speed factor.
			gearUpSpeed = m_Vehicle.GetGearSpeed(numGears);
			throttle = m_Vehicle.Throttle;
		}
		else if(m_VehicleProxy)
		{
			numGears = m_VehicleProxy.GetNumberOfGears(true);
			gearUpSpeed = m_VehicleProxy.GetGearSpeed(numGears);
			throttle = m_VehicleProxy.Throttle;
		}
		
		// Example: 15 units/s forward with a gear speed of 30 gives 0.5, and in a negative gear it
		// becomes -0.5. The absolute value is taken first, so rolling backward in a forward gear
		// still gives a positive factor.
		float speedFactor = absForwardness / gearUpSpeed;
		if(currentGear < 0)
		{
			speedFactor *= -1;
		}
		
		
		m_fSpeedFactor = speedFactor;
		m_PreviousGear = currentGear;

		DynamicAudioClip.UpDownCurve upDown = DynamicAudioClip.UpDownCurve.UP;
		// Any non-zero throttle, negative included, selects the UP curves; only exactly zero
		// selects DOWN.
		if( throttle == 0.0f )
		{
			upDown = DynamicAudioClip.UpDownCurve.DOWN;
		}

		// The component list is fetched every frame, so DynamicAudioClips added or removed at
		// runtime are picked up.
		System.Array DynamicClips = this.gameObject.GetComponents<DynamicAudioClip>();

		foreach(DynamicAudioClip CurrentClip in DynamicClips)
		{
			CurrentClip.SetVolumeValue(speedFactor);
			CurrentClip.SetPitchValue(speedFactor);
			CurrentClip.SetUpDownCurve(upDown);

			if( m_EnableNitroUpInterpRate )
			{
				CurrentClip.EnableUpInterpRateOverride(NitroActive());
			}
		}

		// Terrain loop levels come from the UP or DOWN curve pair evaluated at the smoothed
		// factors, not at the raw speed factor.
		float VolumeFactor = (upDown == DynamicAudioClip.UpDownCurve.UP) ? 
		m_TerrainAudioVolumeCurve.Evaluate(m_fSmoothedSurfacesVolumeFactor) : m_TerrainAudioVolumeCurveDown.Evaluate(m_fSmoothedSurfacesVolumeFactor);
		float PitchFactor = (upDown == DynamicAudioClip.UpDownCurve.UP) ? 
		m_TerrainAudioPitchCurve.Evaluate(m_fSmoothedSurfacesPitchFactor) : m_TerrainAudioPitchCurveDown.Evaluate(m_fSmoothedSurfacesPitchFactor);

		this.SetTerrainVolumePitch( VolumeFactor, PitchFactor );

		UpdateNitro();
	}
	
	private void EngineStart()
	{
		// Posting is skipped while the event is already active on this object, so repeated calls
		// don't stack the sound; Horn and Nitro follow the same rule.
		if (IsPlaying(m_EngineStart))
		{
			return;
		}
		
		Play(m_EngineStart);
	}
	
	private void EngineStop()
	{
		if (IsPlaying(m_EngineStop))
		{
			return;
		}
		
		Play(m_EngineStop);
	}

	// Rubber on dirt/rock/etc. These sounds are the audio source loops playing for each surface
	// type, scaled by the rubber sounds being scaled by speed.
	private void SetTerrainVolumePitch(float _volumeFactor, float _pitch)
	{
		if(m_CurrentSurfaceLoop != null)
		{
			SetVolume(m_CurrentSurfaceLoop, _volumeFactor);
			SetPitch(m_CurrentSurfaceLoop, _pitch);
		}

		m_LastSurfaceVolumeFactor = _volumeFactor;
		m_LastSurfacePitch = _pitch;
	}
	
	/// <summary>
	/// Volume is set to the factor plus 0.3, clamped to 0..1, so 0.5 plays at 0.8 and 0.9 at 1.0.
	/// With the default timings a skid lasts at least 0.1 s after its last call, and there is a gap
	/// of at least 0.25 s before another skid starts.
	/// </summary>
	public void Skid(bool _value, float _volumeFactor)
	{
		TerrainAudio _terrainAudio = CurrentTerrainAudio;
		
		if(_terrainAudio != null)
		{
			if(_value)
			{
				if( (Time.time - m_LastSkidStopTime) > m_MinSkidInterval )
				{
					if(m_CurrentSkidLoop == null)
					{
						this.UpdateSkidSource();
					}
					
					if(m_CurrentSkidLoop != null)
					{
						SetVolume(_terrainAudio.m_SkidSound, Mathf.Clamp01(_volumeFactor + .3f));
					}
					
					m_LastSkidVolumeFactor = _volumeFactor;
					m_LastSkidPlayTime = Time.time;
				}
			}
			else if( (Time.time - m_LastSkidPlayTime) > m_MinSkidDuration )
			{
				StopSkidSource();
				
				m_LastSkidVolumeFactor = 0;
				m_LastSkidStopTime = Time.time;
			}
		}
	}
	
	public void Horn()
	{
		if (IsPlaying(m_Horn))
		{
			return;
		}
		
		Play(m_Horn);		
	}
	
	public void Nitro()
	{
		if (IsPlaying(m_Nitro))
		{
			return;
		}
		
		Play(m_Nitro);
		// The one-shot and the loop start together, and the check on m_Nitro alone keeps repeated
		// calls from restarting either of them.
		Play(m_NitroLoop);		
	}
	
	public void EndNitro()
	{
		Stop(m_Nitro);
		Stop(m_NitroLoop);
		
		if (!IsPlaying(m_NitroEnd))
		{
			Play(m_NitroEnd);
		}
	}
	
	public void UpdateNitro()
	{
		// Only the full GroundVehicle is read here; with only a proxy, the loop keeps whatever
		// pitch it has.
		if(IsPlaying(m_NitroLoop) && m_Vehicle != null)
		{
			// Pitch rises linearly with the nitro left: with m_NitroPitchAdjust 1.5, a full tank
			// gives 2.5, half gives 1.75 and empty gives 1.0.
			float percentRemaining = 1.0f - m_Vehicle.GetNitroPercentUsed();
			float pitch = 1 + (percentRemaining * m_NitroPitchAdjust);
			SetPitch(m_NitroLoop, pitch);
		}		
	}

	public bool NitroActive()
	{
		if(m_Vehicle != null)
		{
			return m_Vehicle.m_NitroActive;
		}
		else if(m_VehicleProxy != null)
		{
			return m_VehicleProxy.m_NitroActive;
		}

		return false;
	}
	
	private void UpdateSurfaceSource()
	{
		TerrainAudio _terrainAudio = CurrentTerrainAudio;
		
		// If the new terrain's drive event has the same name as the playing one, the loop keeps
		// running and only the reference changes. Otherwise the old loop stops, and a new one is
		// adopted only if its post succeeds, starting at the last volume and pitch.
		if(_terrainAudio != null && m_CurrentSurfaceLoop != null && m_CurrentSurfaceLoop.m_EventName == _terrainAudio.m_DriveSound.m_EventName)
		{
			m_CurrentSurfaceLoop = _terrainAudio.m_DriveSound;
		}
		else
		{
			StopSurfaceSource();
			
			if(_terrainAudio != null)
			{
				if(Play(_terrainAudio.m_DriveSound))
				{
					m_CurrentSurfaceLoop = _terrainAudio.m_DriveSound;
					SetVolume(m_CurrentSurfaceLoop, m_LastSurfaceVolumeFactor);
					SetPitch(m_CurrentSurfaceLoop, m_LastSurfacePitch);
				}
			}
		}
	}
	
	private void StopSurfaceSource()
	{
		if(m_CurrentSurfaceLoop != null)
		{
			Stop(m_CurrentSurfaceLoop);
			m_CurrentSurfaceLoop = null;
		}
	}
	
	private void UpdateSkidSource()
	{
		TerrainAudio _terrainAudio = this.CurrentTerrainAudio;
		
		if(_terrainAudio != null && m_CurrentSkidLoop != null && m_CurrentSkidLoop.m_EventName == _terrainAudio.m_SkidSound.m_EventName)
		{
			m_CurrentSkidLoop = _terrainAudio.m_SkidSound;
		}
		else
		{
			this.StopSkidSource();
			
			if(_terrainAudio != null)
			{
				if(Play(_terrainAudio.m_SkidSound))
				{
					m_CurrentSkidLoop = _terrainAudio.m_SkidSound;
					SetVolume(m_CurrentSkidLoop, Mathf.Clamp01(m_LastSkidVolumeFactor + .3f));
					// Each new skid loop starts from a random SetTime value between 0 and 1.5.
					SetTime(m_CurrentSkidLoop, (Random.value * 1.5f));
				}
			}
		}
	}
	
	private void StopSkidSource()
	{
		if(m_CurrentSkidLoop != null)
		{
			Stop(m_CurrentSkidLoop);
			m_CurrentSkidLoop = null;
		}
	}
	
	public GroundDefinition.TerrainType CurrentTerrain
	{
		get
		{
			return m_CurrentTerrain;
		}
		
		// Setting a different terrain switches the surface and skid loops at once; setting the
		// same value does nothing.
		set
		{
			if(value != m_CurrentTerrain)
			{
				m_CurrentTerrain = value;
				
				UpdateSurfaceSource();
				UpdateSkidSource();
			}
		}
	}
	
	private TerrainAudio CurrentTerrainAudio
	{
		get
		{
			// Example: a terrain value of 2 selects m_TerrainAudio[2]. A value outside the array
			// returns null, which leaves surface and skid sounds off.
			int _currentIndex = (int)m_CurrentTerrain;
			
			if(_currentIndex >= 0 && _currentIndex < m_TerrainAudio.Length)
			{
				return m_TerrainAudio[_currentIndex];
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// Replaces the body Update reads velocity from and passes it on to the impact audio component,
	/// if there is one.
	/// </summary>
	public void ResetRigidBody(Rigidbody _rb)
	{
		m_RigidBody = _rb;
		
		if (m_ImpactAudio)
		{
			m_ImpactAudio.ResetRigidBody(_rb);
		}
	}
	
	protected bool Play(FabricAudio audio)
	{
		if(audio == null || string.IsNullOrEmpty(audio.m_EventName))
		{
			return false;
		}
		
		// Returns whether the post succeeded; UpdateSurfaceSource and UpdateSkidSource adopt a
		// loop only when this is true.
		return AudioManager.PostEvent(audio.m_EventName, Fabric.ActionType.PlaySound, this.gameObject);
	}
	
	protected void Stop(FabricAudio audio)
	{
		if(audio == null || string.IsNullOrEmpty(audio.m_EventName))
		{
			return;
		}
		
		AudioManager.PostEvent(audio.m_EventName, Fabric.ActionType.StopSound, this.gameObject);
	}
	
	protected bool IsPlaying(FabricAudio audio)
	{
		if(audio == null || string.IsNullOrEmpty(audio.m_EventName))
		{
			return false;
		}
		
		return AudioManager.IsEventActive(audio.m_EventName, this.gameObject);
	}
	
	protected void SetVolume(FabricAudio audio, float value)
	{
		if(audio == null || string.IsNullOrEmpty(audio.m_EventName))
		{
			return;
		}
		
		m_FabricEvent.EventAction = Fabric.ActionType.SetVolume;
		m_FabricEvent._eventName = audio.m_EventName;
		m_FabricEvent.parentGameObject = gameObject;
		// requireParentGameObjectMatch is set so the change is aimed at the event as posted on
		// this GameObject.
		m_FabricEvent.requireParentGameObjectMatch = true;
		
		m_FabricEvent._parameter = value;
		AudioManager.PostEvent(m_FabricEvent, false);
	}

	protected void SetPitch(FabricAudio audio, float value)
	{
		if(audio == null || string.IsNullOrEmpty(audio.m_EventName))
		{
			return;
		}
		
		m_FabricEvent.EventAction = Fabric.ActionType.SetPitch;
		m_FabricEvent._eventName = audio.m_EventName;
		m_FabricEvent.parentGameObject = gameObject;
		m_FabricEvent.requireParentGameObjectMatch = true;
		
		m_FabricEvent._parameter = value;
		AudioManager.PostEvent(m_FabricEvent, false);
	}
	
	protected void SetTime(FabricAudio audio, float value)
	{
		if(audio == null || string.IsNullOrEmpty(audio.m_EventName))
		{
			return;
		}
		
		m_FabricEvent.EventAction = Fabric.ActionType.SetTime;
		m_FabricEvent._eventName = audio.m_EventName;
		m_FabricEvent.parentGameObject = gameObject;
		m_FabricEvent.requireParentGameObjectMatch = true;
		
		m_FabricEvent._parameter = value;
		AudioManager.PostEvent(m_FabricEvent, false);
	}

	protected void OnDestroy()
	{
	
		if(m_FabricComponent)
		{
			// This object's sources are unregistered from the group before every event is stopped.
			m_FabricComponent.RemoveAudioSources(this.gameObject);
		}
	
		StopAll();
	}

	protected void OnDisable()
	{
		StopAll();
		// Cleared so that, after re-enabling, the first idle frame posts the engine-stop event
		// again.
		m_IdleEngineStopPosted = false;
	}
	
	/// <summary>
	/// Posts a stop for every configured event whether or not it is playing, then clears both loop
	/// references so later updates start them afresh.
	/// </summary>
	protected void StopAll()
	{
		Stop(m_EngineStart);
		Stop(m_EngineStop);
		Stop(m_Horn);
		Stop(m_Nitro);
		Stop(m_NitroLoop);
		Stop(m_NitroEnd);
		
		if(m_CurrentSurfaceLoop != null)
		{
			Stop(m_CurrentSurfaceLoop);
			m_CurrentSurfaceLoop = null;
		}
		
		if(m_CurrentSkidLoop != null)
		{
			Stop(m_CurrentSkidLoop);
			m_CurrentSkidLoop = null;
		}
	}
	
	/// <summary>
	/// Returns the audio prefab from whichever vehicle component was found, preferring
	/// GroundVehicle, or null if neither was found.
	/// </summary>
	public GameObject GetPrefab()
	{
		if(m_Vehicle)
		{
			return m_Vehicle.m_VehicleAudioPrefab;
		}
		else if(m_VehicleProxy)
		{
			return m_VehicleProxy.m_VehicleAudioPrefab;
		}
		
		return null;
	}
}
