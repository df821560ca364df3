using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The main camera object.
/// Can be any game object with a camera component.
/// Camera follows a gameObject (player).
/// </summary>
public class ThirdPersonCamera : MonoBehaviour
{
    /// <summary>
    /// While true, both Update and CalcCameraPosAndRot return at once, so recoil, FOV, zoom and
    /// position all freeze until the flag is cleared.
    /// </summary>
    private bool m_IsAnimationRunning = false;
    /// <summary>
    /// Created in Initialise rather than here, so SetRecoil called before Start would dereference
    /// null.
    /// </summary>
    private Blender m_Recoil = null;
    public void SetIsAnimationRunning(bool a) { m_IsAnimationRunning = a; }

    public float m_XAngleLookAtModifier = 1.3f; // How much to move the lookat focal point when looking straight up or down

    public GameObject m_TargetObject; // The object the camera is following.
    public bool m_CarMode; // The object the camera is following has transformed.

    public bool m_IsNitroActive = false; //changes fov during nitro
    public bool m_IsWeaponDeployed;
    /// <summary>
    /// Jumps the recoil straight to the amount, then sets it to blend back to zero at the given
    /// speed; the order matters because the second call sets the target the kick decays toward.
    /// </summary>
    public void SetRecoil(float amount, float speed) { m_Recoil.Set(amount); m_Recoil.Set(0f, speed); }

    public float m_CarResetTime = 2.0f;

    private CameraOffsetInfo m_CurrentCameraOffsets = new CameraOffsetInfo();

    private CameraOffsetInfo m_DestinationCameraOffsets = new CameraOffsetInfo();

    public CameraOffsetInfo m_DefaultCameraOffsets = new CameraOffsetInfo();

    public Vector3 m_LookAtPoint;

    // Whether or not to display the vehicle combat vehicle.
    public bool m_DebugVehicleCombatMode;

    private float m_DestZoomValue;

    private float m_ZoomValue;

    public float m_KeyZoomSpeed;

    public float m_MouseZoomSpeed;

    private bool m_ZoomEnabled;

    public bool IsZoomEnabled()
    {
        return m_ZoomEnabled;
    }

    public void SetZoomEnabled(bool enabled)
    {
        m_ZoomEnabled = enabled;
    }

    private bool m_TransformInProgress;

    public bool m_InstantBlend;

    private float m_NitroFOV;

    public float m_CloseInYMult = 1.4f;
    public float m_CloseInMinZOffset = 0.4f;

    public float m_VehicleMinZoomYAdd = 1f;
    public float m_VehicleMaxZoomYAdd = 3f;

    private Blender m_CurrentTargetYOffset = new Blender(false, false);

    private NetworkUserClientState m_NetworkUserClientState;

    /// <summary>
    /// Passing null falls back to searching the target's parents, so m_TargetObject must already be
    /// assigned before this is called.
    /// </summary>
    public void SetNetworkUserClientState(NetworkUserClientState a) { m_NetworkUserClientState = a; if (m_NetworkUserClientState == null) m_NetworkUserClientState = m_TargetObject.GetComponentInParents<NetworkUserClientState>(true); }
    public float CurrentAngle { get { return transform.eulerAngles.y; } }
    public float CurrentPitch { get { return transform.eulerAngles.x; } }
    public float m_SniperTurnMult = 0.25f;
    public float m_CameraYRotation;
    public float m_Smoothing = 10;

    public float m_MinCameraXAngle = -45.0f; //angle when camera starts closing in
    public float m_MaxCameraXAngle = 60.0f; //angle where camera is fully towards player

    public float m_VehicleMinCameraXAngle = -1.0f * 15.0f;
    public float m_VehicleMaxCameraXAngle = 60.0f;

    public float m_CollisionRadius = 1.0f;
    public float m_ZoomBlendSpeed = 2.0f;
    public float m_InitialZoom = -7.0f;
    public float m_MaxZoom = -15f;

    private PlayerInterface m_PlayerInterface;

    public void SetPlayerInterface(PlayerInterface playerInterface)
    {
        m_PlayerInterface = playerInterface;
        // Requires GetBotData to return non-null data; the robot offsets become the defaults until
        // SetCarMode switches them.
        SetDefaultOffsets(m_PlayerInterface.GetBotData().m_RobotCameraOffset, m_PlayerInterface.GetBotData().m_RobotLookAtOffset);
		m_PlayerInterface.SetThirdPersonCamera(this);

		m_CurrentTargetYOffset.Set(m_PlayerInterface.RobotTargetYOffset());
		// Forces the next CalcCameraPosAndRot to snap offsets to their destination instead of
		// blending from the old character's values.
		m_InstantBlend = true;
    }

    public void SetDefaultOffsets(Vector3 CameraOffset, Vector3 LookAtOffset)
    {
        m_DefaultCameraOffsets.m_PositionOffset = CameraOffset;
        m_DefaultCameraOffsets.m_LookAtOffset = LookAtOffset;
    }

    void Start()
    {
        Initialise();
    }

    public void Initialise()
    {
        m_Recoil = new Blender(true, true);
        SetDestinationOffsetsToDefault();
        m_CarMode = false;
        m_TransformInProgress = false;
        // The current and destination offsets are zeroed after copying the defaults, so position
        // and look-at start at zero and blend out only after the next SetDestinationOffsets or
        // SetCarMode call.
        m_CurrentCameraOffsets.m_PositionOffset = m_DestinationCameraOffsets.m_PositionOffset = Vector3.zero;
        m_CurrentCameraOffsets.m_LookAtOffset = m_DestinationCameraOffsets.m_LookAtOffset = Vector3.zero;
        m_LookAtPoint = Vector3.zero;
        m_DestZoomValue = m_InitialZoom;
        m_ZoomValue = m_DestZoomValue;
        // The map screen is opened only while no game mode exists or the game is not over, so
        // reinitialising after a match ends does not reopen it.
        if (GameModeManager.Get() == null || !GameModeManager.Get().IsGameOver)
        {
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIInGameMapScreen", TUUILayer.Popup1));
        }
    }

    public void SetCarMode(bool value)
    {
        m_CarMode = value;
		// Blends the collision look-at height between robot and vehicle heights rather than
		// snapping, which keeps the camera from jumping on transform.
		m_CurrentTargetYOffset.Set(value ? m_PlayerInterface.VehicleTargetYOffset() : m_PlayerInterface.RobotTargetYOffset(), 1f, 0f);
		      
        if (value)
        {
            SetDefaultOffsets(m_PlayerInterface.GetBotData().m_CarCameraOffset, m_PlayerInterface.GetBotData().m_CarLookAtOffset);
            SetDestinationOffsetsToDefault();
        }
        else
        {
            SetDefaultOffsets(m_PlayerInterface.GetBotData().m_RobotCameraOffset, m_PlayerInterface.GetBotData().m_RobotLookAtOffset);
            SetDestinationOffsetsToDefault();
        }
    }

    public void SetTransformInProgress(bool value)
    {
        m_TransformInProgress= value;
    }

    public bool IsFOVBlendingIn()
    {
        // True only while the current FOV is more than one degree above the destination, so it
        // reports narrowing (zooming in), not widening.
        return m_CurrentCameraOffsets.m_FOV - m_DestinationCameraOffsets.m_FOV > 1;
    }

    public void SetDestinationOffsetsToDefault()
    {
        m_DestinationCameraOffsets.Copy(m_DefaultCameraOffsets);
    }

    public void SetDestinationOffsets(CameraOffsetInfo offsetInfo)
    {
        m_DestinationCameraOffsets.Copy(offsetInfo);
    }

    public void Update()
    {
        // Recoil and offset blenders are not advanced while an animation controls the camera, so
        // they resume from their old values afterwards.
        if (m_IsAnimationRunning) return;

        m_Recoil.Update();
        
        m_CameraYRotation = camera.transform.rotation.eulerAngles.y;

        m_CurrentTargetYOffset.Update();

        {
            float tgt = m_IsNitroActive ? 20.0f : 0.0f;
            // Eases an extra 20 degrees of FOV in and out during nitro; this is added on top of
            // the destination FOV below rather than stored in it.
            m_NitroFOV += (tgt - m_NitroFOV) * MathExtensions.FrameCompensatedInterpRate(3.0f, Time.smoothDeltaTime);
        }
        //blend to destination FOV
        m_CurrentCameraOffsets.m_FOV += (m_DestinationCameraOffsets.m_FOV + m_NitroFOV - m_CurrentCameraOffsets.m_FOV) * MathExtensions.FrameCompensatedInterpRate(m_Smoothing, Time.smoothDeltaTime);

        // Apply the current field of view to the camera
        gameObject.camera.fieldOfView = m_CurrentCameraOffsets.m_FOV;

        if (IsZoomEnabled())
        {
            float amountPressed = 0;

            amountPressed = m_MouseZoomSpeed * Time.deltaTime * InputManager.GetZoom(InputToAction.InputContext.InGame);

            // Zoom is negative distance behind the target: 0 is closest and m_MaxZoom (-15) is
            // farthest, so the clamp takes the lower bound first.
            m_DestZoomValue = Mathf.Clamp(m_DestZoomValue + amountPressed, m_MaxZoom, 0.0f);

            m_ZoomValue += (m_DestZoomValue - m_ZoomValue) * MathExtensions.FrameCompensatedInterpRate(m_ZoomBlendSpeed, Time.deltaTime);
        }
        else
            m_ZoomValue += (0.0f - m_ZoomValue) * MathExtensions.FrameCompensatedInterpRate(m_ZoomBlendSpeed, Time.deltaTime);
        
        // > Half a meter from the target object
        if (m_CurrentCameraOffsets.m_PositionOffset.z > -0.5f)
            m_CurrentCameraOffsets.m_PositionOffset.z = -0.5f;
    }

    /// <summary>
    /// The magic. Only applies to the mono object camera.
    /// Uses the current rot applied to local axis
    /// </summary>
    public void CalcCameraPosAndRot()
    {
        if (m_IsAnimationRunning || !enabled) return;

		// Signed wrapping maps angles to -180..180, so a pitch of 350 becomes -10 and the sign
		// tests below can tell looking down from up.
		Vector3 targetAngles = m_TargetObject.transform.rotation.eulerAngles.WrapAngleDegreesSigned();

        Quaternion yAngle = Quaternion.Euler(new Vector3(0f, targetAngles.y, 0f));

        // Instant blend is consumed after one frame.
        float blendVal = m_InstantBlend ? 1.0f : MathExtensions.FrameCompensatedInterpRate(2.0f, Time.deltaTime);
        m_InstantBlend = false;
        m_CurrentCameraOffsets.m_PositionOffset = Vector3.Lerp(m_CurrentCameraOffsets.m_PositionOffset,
            m_DestinationCameraOffsets.m_PositionOffset, blendVal);

        m_CurrentCameraOffsets.m_LookAtOffset = Vector3.Lerp(m_CurrentCameraOffsets.m_LookAtOffset,
            m_DestinationCameraOffsets.m_LookAtOffset, blendVal);

        //the position of the robot.
        Vector3 pos = m_TargetObject.transform.position;

        // Store the general target offset from the target object
        Vector3 _LookAtOffset = m_CurrentCameraOffsets.m_LookAtOffset.WithY(0);

        //add the looAtOffset for Y 
        pos.y += m_CurrentCameraOffsets.m_LookAtOffset.y;

        //turn lookat offset with character rot
        pos += (yAngle * _LookAtOffset); 

        // Grab the current rotation of the target object
        Quaternion targetRot = m_TargetObject.transform.rotation;

        // Calculate the adjusted camera position
        Vector3 newCamPos = targetRot * 
            new Vector3(0.0f, 0.0f, m_CurrentCameraOffsets.m_PositionOffset.z + m_ZoomValue );


        // Because targetRot includes pitch, the boom tilts with the target, so looking down raises
        // the camera and looking up lowers it.
        transform.position = pos + newCamPos;

        //get oppositesitie of LookatPoint normal
        //apply that to the lookAtPoint
        //this offsets the lookAtPoint with the camera moving nearer or further out.

        float distMultiplier = Mathf.Clamp(MathExtensions.WrapAngleDegreesSigned(targetAngles.x), 0.0f, m_MaxCameraXAngle) / m_MaxCameraXAngle;
        pos -= newCamPos.WithY(0) * m_XAngleLookAtModifier * distMultiplier;
        m_LookAtPoint = pos;

        transform.LookAt(m_LookAtPoint);

        // Masks out players, NPCs, target boxes, passable layers, boundaries and barriers so those
        // never push the camera in; -5 also clears bit 2.
        int _CollisionMask =
            -5 & ~(Layers.AutobotPlayersBit | Layers.DecepticonPlayersBit | Layers.NpcsBit | Layers.TargetBoxesBit | 
             Layers.AutobotPassableBit | Layers.DecepticonPassableBit | Layers.PlayerBoundaryBit | Layers.AutobotBarrierBit | Layers.DecepticonBarrierBit );

        Vector3 lookAt = m_TargetObject.transform.position + Vector3.up * m_CurrentTargetYOffset.m_CurrentVal;
        Vector3 ray = transform.position - lookAt;

        // ensure that the ray is passed in from the lookAt position and not the base of the character
        Vector3 rayStart = lookAt;
        ray = transform.position - rayStart;

        // Check for collisions before doing rest of calculations.
        if (Physics.OverlapSphere(rayStart, m_CollisionRadius, _CollisionMask).Any(col => col.gameObject != m_TargetObject && !col.isTrigger))
        {
            if (!m_TransformInProgress && !m_CarMode)
                transform.position = lookAt;
        }
        else
        {
            // look down
            if (targetAngles.x < 0f)
            {
                // lerp towards target
                float distance = ray.magnitude;
                // Pitch as a fraction of m_MinCameraXAngle; with the default -45, a pitch of -22.5
                // gives 0.5, so distance scales to 0.5 and height to 1 - 0.5*1.4 = 0.3.
                float pitchInterp = Mathf.Clamp01(targetAngles.x / m_MinCameraXAngle);
                float distMultz = Mathf.Clamp(1.0f - pitchInterp, m_CloseInMinZOffset, 1.0f);
                float distMultyp = Mathf.Clamp01(1.0f - (pitchInterp * m_CloseInYMult));

                // zoomin dist multiplier for distance algo
                distance *= distMultz;
                ray = ray.normalized * distance;
                ray.y *= distMultyp;

                // interp y based on vehicle pitch
                if (m_CarMode)
                {
                    pitchInterp = Mathf.Clamp01(targetAngles.x / m_VehicleMinCameraXAngle);
                    // Zoom fraction from 0 (closest) to 1 (m_MaxZoom), so vehicles get more height
                    // added the farther out the camera is zoomed.
                    float zoomInterp = m_ZoomValue / m_MaxZoom;
                    float offset = Mathf.Lerp(m_VehicleMinZoomYAdd, m_VehicleMaxZoomYAdd, zoomInterp);

                    ray.y += offset * pitchInterp;
                }

                transform.position = lookAt + ray;
            }

            // This gives the full distance for the conditions above and gives a mag of 0 if not passing through the other conditions.  this stops a vehicle from detaching from a robot if there is a wall behind the camera when flipping the vehicle.
            RaycastHit hit;

            // Casting from the look-at point along the final ray pulls the camera in front of the
            // first hit, keeping walls between camera and target out of view.
            bool hasHit = Physics.SphereCast(
                    lookAt,
                    m_CollisionRadius,
                    ray,
                    out hit,
                    ray.magnitude,
                    _CollisionMask);

            if (hasHit)
            {
                transform.position = lookAt + ray.normalized * hit.distance;
            }
        }

        // update the position if there predisposition of not being in collision with a robot large enough for this.
        if (m_TransformInProgress == false)
            if (Physics.OverlapSphere(transform.position, m_CollisionRadius, Layers.AutobotPlayersBit | Layers.DecepticonPlayersBit| Layers.PlayerBoundaryBit).Any( col => col.gameObject.IsParentOf(m_TargetObject)))
                transform.position = lookAt;


        // Recoil pitches the view up by the current value and adds a random yaw jitter of up to a
        // tenth of it each frame.
        if (m_Recoil.m_CurrentVal != 0)
        {
            Vector3 angles = transform.rotation.eulerAngles;
            angles.x = (angles.x + m_Recoil.m_CurrentVal).WrapAngleDegreesSigned();
            angles.y = (angles.y + Random.Range(-m_Recoil.m_CurrentVal * 0.1f, m_Recoil.m_CurrentVal * 0.1f)).WrapAngleDegreesSigned();
            transform.rotation = Quaternion.Euler(angles);
        }
    }

    //obscuring robots
    private List<Renderer> disabledRenderers = new List<Renderer>();
    /// <summary>
    /// Hides renderers of marked characters that the camera sphere overlaps, so they don't block
    /// the view for this camera's render.
    /// </summary>
    private void OnPreCull()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, m_CollisionRadius, Layers.AutobotPlayersBit | Layers.DecepticonPlayersBit| Layers.NpcsBit );
        foreach( Collider col in colliders)
        {
            DisableRenderOnCameraIntersect[] checks = col.GetComponentsInChildren<DisableRenderOnCameraIntersect>();
            foreach(DisableRenderOnCameraIntersect check in checks)
            {
                Renderer[] renderers = check.affectChildrensRenderers ? check.GetComponentsInChildren<Renderer>() : check.GetComponents<Renderer> ();
                foreach(Renderer r in renderers)
                {
                    if(r.enabled)
                    {
                        r.enabled = false;
                        // Only renderers that were enabled are recorded, so OnPostRender never
                        // turns on one that was hidden for another reason.
                        disabledRenderers.Add(r);
                    }
                }
            }
        }
    }

    private void OnPostRender()
    {
        foreach(Renderer r in disabledRenderers)
        {
            r.enabled = true;
        }
        // Cleared after each render so the next frame's OnPreCull starts a fresh list.
        disabledRenderers.Clear();
    }
}
