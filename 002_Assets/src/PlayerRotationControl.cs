/*
 * Turns mouse input into the desired camera rotation for a player on foot or in a vehicle, and
 * runs the per-frame order of turning, camera, targeting and network updates. Initialise must run
 * first, because it builds the sensitivity tables and caches the components every other method
 * uses. The two Process methods update m_DesiredRotation and its separate X and Y goal angles, and
 * LateUpdate then copies m_DesiredRotation onto the camera target.
 */
using UnityEngine;

public class PlayerRotationControl : MonoBehaviour
{
	public float m_MinTurnSpeed = 1f;

	public float m_MaxTurnSpeed = 15f;

	public float m_MinVehicleTurnSpeed = 0.25f;

	public float m_MaxVehicleTurnSpeed = 8f;

	public float m_SniperTurnMult = 0.25f;

	private float[] m_TurnSensitivities;

	private float[] m_VehicleTurnSensitivities;

	public float m_MinCameraXAngle = -45f;

	public float m_MaxCameraXAngle = 60f;

	public float m_VehicleMinCameraXAngle = -15f;

	public float m_VehicleMaxCameraXAngle = 60f;

	public float m_VehicleRotationBlendRate = 5f;

	public float m_CarResetTime = 2f;

	public Vector3 m_DesiredRotation;

	public GameObject m_CameraTarget;

	public bool m_DebugVehicleCombatMode;

	private float m_DesiredRotationAngleX;

	private float m_DesiredRotationAngleY;

	private float m_LastMouseSteerTime;

	private float m_AccumulatedRotation;

	private float m_MeleeAimBlend;

	private PlayerInterface m_PlayerInterface;

	private PlayerControlClient m_PlayerControlClient;

	private NetworkUserClientState m_NetworkUserClientState;

	private NetPlayerClient m_NetPlayerClient;

	public float AccumulatedRotation
	{
		get
		{
			return m_AccumulatedRotation;
		}
		set
		{
			m_AccumulatedRotation = value;
		}
	}

	/// <summary>
	/// Sets the current rotation and the separate X and Y goal angles together, so later vehicle
	/// blending starts from this rotation and not from stale goals.
	/// </summary>
	public void InitialiseRotation(Quaternion rotation)
	{
		m_DesiredRotation = rotation.eulerAngles;
		m_DesiredRotationAngleX = m_DesiredRotation.x;
		m_DesiredRotationAngleY = m_DesiredRotation.y;
		SetCameraPositionAndRotation();
	}

	/// <summary>
	/// Entry i is Lerp(min, max, ((i+1)/10)^2), which rises slowly at first: with the defaults 1
	/// and 15, entry 0 is 1.14 and entry 9 is 15. Entry 10 copies entry 9, so a sensitivity of
	/// exactly 1 still has a pair to interpolate.
	/// </summary>
	private void CalcTurnSensitivities()
	{
		m_TurnSensitivities = new float[11];
		m_VehicleTurnSensitivities = new float[11];
		for (int i = 0; i < 10; i++)
		{
			float t = (float)(i + 1) / 10f;
			t *= t;
			m_TurnSensitivities[i] = Mathf.Lerp(m_MinTurnSpeed, m_MaxTurnSpeed, t);
			m_VehicleTurnSensitivities[i] = Mathf.Lerp(m_MinVehicleTurnSpeed, m_MaxVehicleTurnSpeed, t);
		}
		m_TurnSensitivities[10] = m_TurnSensitivities[9];
		m_VehicleTurnSensitivities[10] = m_VehicleTurnSensitivities[9];
	}

	/// <summary>
	/// Expects a sensitivity from 0 to 1, scales it to 0..9 and blends the two neighbouring table
	/// entries. For example, 0.5 gives 4.5, which blends entry 4 (4.5) and entry 5 (6.04) halfway,
	/// about 5.27 with the default speeds.
	/// </summary>
	private float TurnSensitivityMult()
	{
		float cameraSensitivity = OptionsManager.GetCameraSensitivity(m_NetworkUserClientState);
		float num = cameraSensitivity * 9f;
		int num2 = (int)num;
		float t = num - (float)num2;
		return Mathf.Lerp(m_TurnSensitivities[num2], m_TurnSensitivities[num2 + 1], t);
	}

	private float VehicleTurnSensitivityMult()
	{
		float vehicleCameraSensitivity = OptionsManager.GetVehicleCameraSensitivity(m_NetworkUserClientState);
		float num = vehicleCameraSensitivity * 9f;
		int num2 = (int)num;
		float t = num - (float)num2;
		return Mathf.Lerp(m_VehicleTurnSensitivities[num2], m_VehicleTurnSensitivities[num2 + 1], t);
	}

	public void Initialise()
	{
		CalcTurnSensitivities();
		m_PlayerInterface = base.GetComponent<PlayerInterface>();
		m_NetworkUserClientState = GameObjectExtensions.GetComponentInParents<NetworkUserClientState>(base.gameObject, true);
		m_PlayerInterface.GetThirdPersonCamera().m_MinCameraXAngle = m_MinCameraXAngle;
		m_PlayerInterface.GetThirdPersonCamera().m_MaxCameraXAngle = m_MaxCameraXAngle;
		m_PlayerInterface.GetThirdPersonCamera().m_VehicleMinCameraXAngle = m_VehicleMinCameraXAngle;
		m_PlayerInterface.GetThirdPersonCamera().m_VehicleMaxCameraXAngle = m_VehicleMaxCameraXAngle;
		m_PlayerControlClient = m_PlayerInterface.m_PlayerControlClient;
		m_CameraTarget = m_PlayerInterface.m_PlayerControlClient.m_CameraTarget;
		m_NetPlayerClient = base.GetComponent<NetPlayerClient>();
	}

	/// <summary>
	/// Returns zero while spawning or invisible, so mouse movement never turns the player then.
	/// </summary>
	private Vector2 GetMouseDelta()
	{
		Vector2 zero = Vector2.zero;
		if (!m_PlayerControlClient.IsSpawning() && m_PlayerControlClient.IsVisible())
		{
			zero.x = InputManager.MouseHorizontal(InputToAction.InputContext.InGame);
			zero.y = InputManager.MouseVertical(InputToAction.InputContext.InGame);
			if (OptionsManager.GetCameraInvertYAxis(m_NetworkUserClientState))
			{
				zero.y *= -1f;
			}
		}
		return zero;
	}

	public void ProcessRobotMouseControl()
	{
		Vector3 desiredRotation = m_DesiredRotation;
		Vector2 mouseDelta = GetMouseDelta();
		float num = (!m_PlayerInterface.m_WeaponControlClient.IsSniperHudActive()) ? 1f : m_SniperTurnMult;
		float num2 = TurnSensitivityMult() * num;
		desiredRotation.x -= mouseDelta.y * num2;
		m_AccumulatedRotation += Mathf.Abs(mouseDelta.y);
		PlayerControl playerControl = m_PlayerInterface.GetPlayerControl();
		// While melee targeting, horizontal mouse input is ignored and yaw is pulled toward the
		// target instead; only vertical movement then adds to AccumulatedRotation.
		if (playerControl != null && playerControl.IsMeleeTargeting())
		{
			float num3 = 0f;
			if ((bool)playerControl.WeaponControl() && (bool)playerControl.WeaponControl().m_CurrentWeaponData)
			{
				num3 = playerControl.WeaponControl().m_CurrentWeaponData.m_TargetingData.m_MeleeCameraTargetingAngleOffset;
			}
			Vector3 vector = playerControl.m_PlayerTargeting.m_CurrentTarget.WorldPosition - playerControl.transform.position;
			// Heading to the target in degrees (Atan2 of x and z, converted from radians), minus
			// the weapon's angle offset.
			float num4 = Mathf.Atan2(vector.x, vector.z) * 57.29578f - num3;
			float num5 = MathExtensions.WrapAngleDegreesSigned(Mathf.DeltaAngle(desiredRotation.y, num4));
			// The pull strength grows by 0.25 per second, reaching full after four seconds of
			// continuous melee targeting, and drops back to zero once targeting stops.
			m_MeleeAimBlend = Mathf.Min(m_MeleeAimBlend + Time.deltaTime * 0.25f, 1f);
			desiredRotation.y += num5 * m_MeleeAimBlend;
		}
		else
		{
			m_MeleeAimBlend = 0f;
			desiredRotation.y += mouseDelta.x * num2;
			m_AccumulatedRotation += Mathf.Abs(mouseDelta.x);
		}
		desiredRotation.y = MathExtensions.WrapAngleDegreesSigned(desiredRotation.y);
		if (desiredRotation.x < m_MinCameraXAngle)
		{
			desiredRotation.x = m_MinCameraXAngle;
		}
		else if (desiredRotation.x >= m_MaxCameraXAngle)
		{
			desiredRotation.x = m_MaxCameraXAngle;
		}
		m_DesiredRotation = desiredRotation;
		m_DesiredRotationAngleY = m_DesiredRotation.y;
		m_DesiredRotationAngleX = m_DesiredRotation.x;
		// Once more than 40 units of mouse movement have built up, the UseMouseLook progress flag
		// is set on the player.
		if ((bool)m_PlayerInterface && AccumulatedRotation > 40f)
		{
			m_PlayerInterface.SetPlayerProgressState(ProgressStateFlags.UseMouseLook);
		}
	}

	public void ProcessVehicleMouseControl()
	{
		Vector2 mouseDelta = GetMouseDelta();
		m_MeleeAimBlend = 0f;
		// After m_CarResetTime seconds without horizontal mouse input, and only while the vehicle
		// weapon is not deployed, the yaw goal resets to the camera target's current yaw.
		if (mouseDelta.x == 0f)
		{
			if (Time.time > m_LastMouseSteerTime + m_CarResetTime && !m_PlayerInterface.m_GroundVehicleClient.WeaponDeployed)
			{
				m_DesiredRotationAngleY = m_CameraTarget.transform.eulerAngles.y;
			}
		}
		else
		{
			m_LastMouseSteerTime = Time.time;
		}
		float num = mouseDelta.x * VehicleTurnSensitivityMult();
		m_DesiredRotationAngleY += num;
		m_DesiredRotationAngleX -= mouseDelta.y * TurnSensitivityMult();
		if (m_DesiredRotationAngleX < m_VehicleMinCameraXAngle)
		{
			m_DesiredRotationAngleX = m_VehicleMinCameraXAngle;
		}
		else if (m_DesiredRotationAngleX >= m_VehicleMaxCameraXAngle)
		{
			m_DesiredRotationAngleX = m_VehicleMaxCameraXAngle;
		}
		// The goals are not applied at once: m_DesiredRotation eases toward them at a
		// frame-compensated rate, and LerpAngle takes the shortest way around, so an unwrapped yaw
		// goal still blends correctly.
		float x = MathExtensions.FrameCompensatedInterpRate(m_VehicleRotationBlendRate, Time.smoothDeltaTime);
		float num2 = Mathf.LerpAngle(m_DesiredRotation.x, m_DesiredRotationAngleX, x);
		float num3 = Mathf.LerpAngle(m_DesiredRotation.y, m_DesiredRotationAngleY, x);
		m_DesiredRotation = new Vector3(MathExtensions.WrapAngleDegreesSigned(num2), MathExtensions.WrapAngleDegreesSigned(num3), 0f);
	}

	public void SetCameraPositionAndRotation()
	{
		m_CameraTarget.transform.position = base.transform.position;
		m_CameraTarget.transform.rotation = Quaternion.Euler(m_DesiredRotation);
	}

	private void LateUpdate()
	{
		// Order matters here: body turning and aim are resolved first, then the camera target is
		// placed before CalculateCamera reads it, targeting is finalised before pending
		// projectiles fire, and the server update follows those steps.
		if (!m_PlayerControlClient.RotationBlocked())
		{
			m_PlayerControlClient.HandleTurning(true);
		}
		else
		{
			m_PlayerControlClient.SetBlendOutUpperBodyRotation(false);
		}
		m_PlayerControlClient.HandleUpperBodyRotationBlend();
		m_PlayerControlClient.HandleUpperBodyAimRotations();
		SetCameraPositionAndRotation();
		m_PlayerControlClient.CalculateCamera();
		m_PlayerInterface.m_WeaponControlClient.FinaliseTargeting();
		m_PlayerInterface.m_WeaponControlClient.FirePendingProjectiles();
		if (m_NetPlayerClient != null)
		{
			m_NetPlayerClient.SendUpdateToServer();
		}
		m_PlayerInterface.m_WeaponControlClient.HandleIKBlending();
		m_PlayerInterface.m_WeaponControlClient.UpdateMuzzleAndWeaponDirection();
	}
}
