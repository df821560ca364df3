/*
 * Orbits a camera around a target under mouse control and keeps it clear of level geometry.
 * Whenever the player's third-person camera switches between car and robot mode, LateUpdate
 * reloads the offset presets from bot data. It then lets MouseControl turn yaw, pitch and zoom
 * into a pose, applies that pose, and pulls the camera in when colliders are in the way. OnPreCull
 * and OnPostRender bracket each render, hiding marked player or NPC renderers within one unit of
 * the camera and restoring them through the shared disabledRenderers list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class CameraOffsetInfo
{
	public Vector3 	m_PositionOffset 	= new Vector3( 0.0f, 0.0f, -11.0f );
	public Vector3 	m_LookAtOffset		= new Vector3( 2.0f, 5.0f, 3.0f );
	public float 	m_FOV				= 60.0f;
	
	
	public void Copy( CameraOffsetInfo copyFromThis )
	{
		m_PositionOffset = copyFromThis.m_PositionOffset;
		m_LookAtOffset = copyFromThis.m_LookAtOffset;
		m_FOV = copyFromThis.m_FOV;
	}
}


public class SpectatorCamera : MonoBehaviour 
{
	/// <summary>
	/// Assigning a player interface at once loads its robot-mode offsets into both the default and
	/// destination presets and sets the vertical target offset, before LateUpdate first checks car
	/// mode.
	/// </summary>
	public PlayerInterface PlayerInterface
	{
		get { return playerInterface; }
		set { playerInterface = value; currentTargetYOffset.Set( playerInterface.RobotTargetYOffset() ); SetDefaultOffsets( playerInterface.GetBotData().m_RobotCameraOffset, playerInterface.GetBotData().m_RobotLookAtOffset ); SetDestinationOffsetsToDefault(); }
	}
	
	public float mouseXSpeed = 5.0f;
	public float mouseYSpeed = 5.0f;
	
	/// <summary>
	/// Private because MouseControl recomputes it each locked frame as the negated z of the current
	/// position offset; with the default z of -11 the zoom cannot go below 11.
	/// </summary>
	private float minZoom = 5.0f;
	public float maxZoom = 60.0f;
	public float zoomSpeed = 10.0f;
	public float zoomBlendSpeed = 2.0f;
	
	public Transform target;
	
	private CameraOffsetInfo currentCameraOffsets = new CameraOffsetInfo ();
	private CameraOffsetInfo destinationCameraOffsets = new CameraOffsetInfo ();
	
	public CameraOffsetInfo defaultCameraOffsets = new CameraOffsetInfo ();
	
	// X,Y current orbiting angle about the player
	private float rotX;
	private float rotY;
	private Vector3 destRotation;		// This is not the X/Y angle, but the actual euler rotation...
	
	/// <summary>
	/// Both start at zero, so until the cursor is first locked the camera sits on the look-at
	/// pivot; the first locked frame clamps destZoomValue up to minZoom.
	/// </summary>
	private float destZoomValue;	// Zoom distance
	private float currentZoomValue;	// Current zoom value
	
	private Blender currentTargetYOffset = new Blender( false, false );
	
	private Vector3 cameraNewPosition;
	private Quaternion cameraNewRotation;

	/// <summary>
	/// carModeSet forces the first pass with a third-person camera to load presets; after that they
	/// reload only when m_CarMode differs from the last applied mode.
	/// </summary>
	private bool wasCarModeLastTime = false;
	private bool carModeSet = false;

	private PlayerInterface playerInterface;
	
	public float closeInYMult = 1.4f;
	
	/// <summary>
	/// Seeds yaw from the Y euler angle and pitch from X, so the first pose keeps the placed
	/// orientation.
	/// </summary>
	void Awake() 
	{
		Vector3 euler = transform.eulerAngles;
		rotX = euler.y;
		rotY = euler.x;
	}

	public void SetDefaultOffsets( Vector3 position, Vector3 looakAt )
	{
		defaultCameraOffsets.m_PositionOffset = position;
		defaultCameraOffsets.m_LookAtOffset = looakAt;
	}

	public void SetDestinationOffsetsToDefault()
	{
		destinationCameraOffsets.Copy( defaultCameraOffsets );
	}

	public float m_CollisionRadius = 1.0f;

	void LateUpdate() 
	{
		// A click locks the cursor and Escape or keypad Enter releases it; MouseControl reads
		// mouse and zoom input only while locked.
		if ( Input.GetMouseButtonDown( 0 ) )
			InputManager.LockCursor( this );
		else if ( ( Input.GetKeyDown( KeyCode.Escape ) ) || ( Input.GetKeyDown( KeyCode.KeypadEnter ) ) )
			InputManager.UnlockCursor( this );
		
		if ( playerInterface && playerInterface.GetThirdPersonCamera() )
		{
			if ( !carModeSet || ( playerInterface.GetThirdPersonCamera().m_CarMode != wasCarModeLastTime ) )		// No need to set offsets if current mode is the same as previous mode
			{
				if ( playerInterface.GetThirdPersonCamera().m_CarMode )
				{
					currentTargetYOffset.Set( playerInterface.VehicleTargetYOffset(), 1.0f );
					SetDefaultOffsets( playerInterface.GetBotData().m_CarCameraOffset, playerInterface.GetBotData().m_CarLookAtOffset );
					SetDestinationOffsetsToDefault();
					wasCarModeLastTime = true;
				}
				else
				{
					currentTargetYOffset.Set( playerInterface.RobotTargetYOffset(), 1.0f );
					SetDefaultOffsets( playerInterface.GetBotData().m_RobotCameraOffset, playerInterface.GetBotData().m_RobotLookAtOffset );
					SetDestinationOffsetsToDefault();
					wasCarModeLastTime = false;
				}
				carModeSet = true;
			}
		}
		
		currentTargetYOffset.Update();
		
		MouseControl();
		
		// Update the position and rotation smoothly with look at
		transform.rotation = cameraNewRotation;
		// The MouseControl pose is applied first; the collision steps below move only the
		// position, never the rotation.
		transform.position = cameraNewPosition;
		
		if ( target )
		{
			Vector3 desiredLocation = target.transform.position + Vector3.up * currentTargetYOffset.m_CurrentVal;
			
			Vector3 targetToTargetToCamera = transform.position - desiredLocation;
			
			// Point on the line from pivot toward camera, at most one unit from the pivot: a
			// camera 12 units away gives a point 1 unit out, while one 0.5 units away gives the
			// camera position itself.
			Vector3 targetToCameraNoGreaterThanRadius = desiredLocation + Vector3.ClampMagnitude( targetToTargetToCamera, 1.0f );
			
			Vector3 targetToCameraNoGreaterThanRadiusToCamera = transform.position - targetToCameraNoGreaterThanRadius;

			// Excludes Ignore Raycast, both player layers, NPCs, target boxes, both passable
			// layers and the player boundary, so these never push the camera.
			int collisionBitMask = ~Physics.IgnoreRaycastLayer & ~Layers.AutobotPlayersBit & ~Layers.DecepticonPlayersBit & ~Layers.NpcsBit & ~Layers.TargetBoxesBit & ~Layers.AutobotPassableBit & ~Layers.DecepticonPassableBit & ~Layers.PlayerBoundaryBit;

			var tolerantColliders = Physics.OverlapSphere( targetToCameraNoGreaterThanRadius, m_CollisionRadius, collisionBitMask );
			// Solid geometry right beside the pivot leaves no room to back off, so the camera
			// collapses onto the pivot; the target's own collider and triggers are ignored.
			if ( tolerantColliders.Any( a => a.gameObject != target.gameObject && !a.isTrigger ) )
			{
				transform.position = desiredLocation;
			}
			else
			{
				if ( destRotation.x < 0.0f )
				{
					// Allows us to set the camera nearer to us when it's pointing down.
					float distToReduceBy = targetToCameraNoGreaterThanRadiusToCamera.magnitude;
					float zoomPercent = Mathf.Clamp01( destRotation.x / 360.0f );
					float inverseZoomPercentClamped = Mathf.Clamp( 1.0f - zoomPercent, 0.4f, 1.0f );
					float inverseZoomPercentUnclamped = Mathf.Clamp01( 1.0f - zoomPercent * closeInYMult );

					distToReduceBy *= inverseZoomPercentClamped;
					targetToCameraNoGreaterThanRadiusToCamera = targetToCameraNoGreaterThanRadiusToCamera.normalized * distToReduceBy;
					targetToCameraNoGreaterThanRadiusToCamera.y *= inverseZoomPercentUnclamped;
					transform.position = targetToCameraNoGreaterThanRadius + targetToCameraNoGreaterThanRadiusToCamera;
				}

				// Handle collisions that end up leaving the camera just outside the collider.
				RaycastHit sphereCast;
				// Sweeps a unit sphere from the clamped point toward the camera over the full
				// distance; on a hit the camera is placed at the hit distance along that line.
				bool success = Physics.SphereCast( targetToCameraNoGreaterThanRadius, 1.0f, targetToCameraNoGreaterThanRadiusToCamera, out sphereCast, targetToCameraNoGreaterThanRadiusToCamera.magnitude, collisionBitMask );
				if ( success )
				{
					transform.position = targetToCameraNoGreaterThanRadius + targetToCameraNoGreaterThanRadiusToCamera.normalized * sphereCast.distance;
				}
			}

			// If a nearby collider passes GameObjectExtensions.IsParentOf against the target, the camera snaps onto
			// the target.
			Collider[] camColliders = Physics.OverlapSphere( transform.position, 1.0f, Layers.AutobotPlayersBit | Layers.DecepticonPlayersBit | Layers.PlayerBoundaryBit );
			foreach(Collider col in camColliders)
			{
				if(GameObjectExtensions.IsParentOf(col.gameObject, target.gameObject))
				{
					transform.position = desiredLocation;
					break;
				}
			}
		}
	}
	
	private void MouseControl()
	{
		if ( target )
		{
			if ( Screen.lockCursor )
			{
				// Capped at 1; at 50 fps this is 0.04, so each frame the offsets close 4% of their
				// remaining gap.
				float blend = Mathf.Min( 2.0f * Time.deltaTime, 1.0f );
				currentCameraOffsets.m_PositionOffset = Vector3.Lerp( currentCameraOffsets.m_PositionOffset, destinationCameraOffsets.m_PositionOffset, blend );
				currentCameraOffsets.m_LookAtOffset = Vector3.Lerp( currentCameraOffsets.m_LookAtOffset, destinationCameraOffsets.m_LookAtOffset, blend );
				
				minZoom = -currentCameraOffsets.m_PositionOffset.z;
				
				rotX += InputManager.MouseHorizontal( global::InputToAction.Context.InGame ) * mouseXSpeed;
				rotY -= InputManager.MouseVertical( global::InputToAction.Context.InGame ) * mouseYSpeed;
				rotY = Mathf.Clamp( rotY, -10f, 60f );
				
				float mouseScrollInput = 0f;
				
				mouseScrollInput = InputManager.GetZoom( global::InputToAction.Context.InGame ) * -zoomSpeed;
				
				destZoomValue = Mathf.Clamp( destZoomValue + mouseScrollInput, minZoom, maxZoom );
				// Eases a fraction of the gap per frame: with zoomBlendSpeed 2, a 0.02 s frame,
				// current 10 and destination 20, the result is 10.4.
				currentZoomValue += ( destZoomValue - currentZoomValue ) * Mathf.Min( zoomBlendSpeed * Time.deltaTime, 1.0f );
			}
			
			cameraNewRotation = Quaternion.Euler( rotY, rotX, 0 );
			// Places the camera currentZoomValue units behind the look-at pivot along its view
			// direction, so it always faces the pivot; this runs even while unlocked, so following
			// continues.
			cameraNewPosition = cameraNewRotation * new Vector3( 0.0f, 0.0f, -currentZoomValue ) + ( target.position + currentCameraOffsets.m_LookAtOffset );
		}
	}
	
	void OnPreCull()
	{
	    var results = Physics.OverlapSphere( transform.position, 1.0f, Layers.AutobotPlayersBit | Layers.DecepticonPlayersBit | Layers.NpcsBit );
		
		foreach ( Collider c in results )
		{
			foreach ( DisableRenderOnCameraIntersect drc in c.GetComponentsInChildren<DisableRenderOnCameraIntersect>() )
			{
				Renderer[] renderer = drc.affectChildrensRenderers ? drc.GetComponentsInChildren<Renderer>() : drc.GetComponents<Renderer>();
				foreach ( Renderer r in renderer )
				{
					// Only enabled renderers are recorded, so OnPostRender never turns on one that
					// was already hidden, and a renderer reached through two colliders is recorded
					// once.
					if ( r.enabled )
					{
						r.enabled = false;
						disabledRenderers.Add( r );
					}
				}
			}
		}
	}

	void OnPostRender()
	{
		foreach ( Renderer r in disabledRenderers )
		{
			r.enabled = true;
		}

		disabledRenderers.Clear();
	}

	List<Renderer> disabledRenderers = new List<Renderer>();
}
