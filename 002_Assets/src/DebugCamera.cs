// Updates 01/04/13: Added ability to free camera around the map while someone is spectating

using UnityEngine;

/// <summary>
/// Free-fly camera that moves with keyboard and mouse while the cursor is locked and with gamepad
/// axes otherwise, and hands control back to a ThirdPersonCamera on the same object.
/// </summary>
public class DebugCamera : MonoBehaviour
{

    /// <summary>
    /// xSpeed scales yaw in both schemes and sideways stick motion, ySpeed scales pitch and
    /// vertical motion, and zSpeed scales forward and strafe keys in mouse mode and forward stick
    /// motion.
    /// </summary>
    public float xSpeed = 200.0f;
    public float ySpeed = 100.0f;
    public float zSpeed = 100.0f;
    /// <summary>
    /// yInvert flips right-stick pitch in PadControl only; mouse pitch is unaffected.
    /// </summary>
    public bool yInvert = true;

    /// <summary>
    /// When true, the input-context test in LateUpdate no longer switches this camera off, so only
    /// the End key does.
    /// </summary>
    public bool spectatorMode;

    private ThirdPersonCamera otherCamera;
    /// <summary>
    /// Toggled by Insert and false at start, so movement ignores geometry until Insert is first
    /// pressed.
    /// </summary>
    private bool cameraCollisionsOn;

    /// <summary>
    /// Both fields are filled by MouseControl or PadControl each frame and applied at the end of
    /// LateUpdate.
    /// </summary>
    private Vector3 cameraPositionDelta;
    private Quaternion cameraNewRotation;

    private void Awake()
    {
        // On a server this camera takes over, and on a client the third-person camera does; with
        // no network session or no ThirdPersonCamera, the enabled flags stay as they were set on
        // the object.
        otherCamera = this.gameObject.GetComponent<ThirdPersonCamera>();

        if (uLink.Network.isClient || uLink.Network.isServer)
        {
            if (otherCamera)
            {
                if (uLink.Network.isServer)
                {
                    this.enabled = true;
                    otherCamera.enabled = false;
                }
                else
                {
                    this.enabled = false;
                    otherCamera.enabled = true;
                }
            }
        }
    }

    private void LateUpdate()
    {
        if (otherCamera)
        {
            // Disable the free look camera when the spectator camera is active.
            if (uLink.Network.isClient && otherCamera.enabled)
            {
                // Clearing enabled does not return, so the rest of this LateUpdate still runs for
                // the current frame.
                enabled = false;
            }

            // switch back to the other camera
            if (Input.GetKeyDown(KeyCode.End) || (InputManager.CurrentContext() != InputToAction.Context.NoInputWithoutPause && InputManager.CurrentContext() != InputToAction.Context.NoInputWithPause && !spectatorMode))
            {
                // Turns off on End, or whenever the active input context is neither of the two
                // no-input contexts and spectatorMode is off; the cursor is relocked and the
                // NoInputWithoutPause context is popped.
                Debug.Log("Debug Camera: off");
                enabled = false;
                otherCamera.enabled = true;
                if (!Screen.lockCursor)
                {
                    InputManager.LockCursor(this);
                }

                InputManager.PopContext(InputToAction.Context.NoInputWithoutPause);
            }

        }

        // A left click locks the cursor unless LeftAlt is held, and Escape or keypad Enter unlocks
        // it; because of the else-if, a click in the same frame wins over those keys.
        if (Input.GetMouseButtonDown(0))
        {
            if (!Input.GetKey(KeyCode.LeftAlt))
            {
                InputManager.LockCursor(this);
            }
        }
        else if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            InputManager.UnlockCursor(this);
        }

        if (Input.GetKeyDown(KeyCode.Insert))
        {
            cameraCollisionsOn = !cameraCollisionsOn;
        }

        // Cursor lock picks the scheme: locked uses the mouse and WASD, unlocked uses the gamepad.
        if (Screen.lockCursor)
        {
            MouseControl();
        }
        else
        {
            PadControl();
        }

        // Rotation is set before moving because the delta was already rotated into the new
        // orientation.
        transform.rotation = cameraNewRotation;

        if (cameraCollisionsOn)
        {
            // Each axis is tried alone and undone if the camera then overlaps something, so it can
            // slide along a wall; for a delta of (1,0,1) blocked only on x, the z step still
            // happens.
            Vector3 XDelta = new Vector3(cameraPositionDelta.x, 0, 0);
            transform.position += XDelta;
            if (Colliding())
            {
                transform.position -= XDelta;
            }

            Vector3 YDelta = new Vector3(0, cameraPositionDelta.y, 0);
            transform.position += YDelta;
            if (Colliding())
            {
                transform.position -= YDelta;
            }

            Vector3 ZDelta = new Vector3(0, 0, cameraPositionDelta.z);
            transform.position += ZDelta;
            if (Colliding())
            {
                transform.position -= ZDelta;
            }
        } else {
            transform.position += cameraPositionDelta;
        }
    }



    private bool Colliding()
    {
        // Any collider within radius 1 of the camera counts as a hit.
        return Physics.CheckSphere(camera.transform.position, 1.0f);
    }

    /// <summary>
    /// Mouse axes turn yaw and pitch by speed times deltaTime; holding the right button stops
    /// turning and makes Mouse Y move the camera up or down instead.
    /// </summary>
    private void MouseControl()
    {
        Vector3 oldEuler = transform.eulerAngles;
        float y = oldEuler.y;
        float x = oldEuler.x;

        if (!Input.GetMouseButton(1))
        {
            y += Input.GetAxis("Mouse X") * (xSpeed * Time.deltaTime);
            x -= Input.GetAxis("Mouse Y") * (ySpeed * Time.deltaTime);
        }

        float speed;
        // Alt gives a multiplier of 0.25, Shift gives 1 and no modifier gives 0.5; with zSpeed 100
        // and no modifier, W moves 50 units per second.
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            speed = 0.25f;
        }
        else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            speed = 1;
        }
        else
        {
            speed = 0.5f;
        }

        Vector3 posDelta = Vector3.zero;

        if (Input.GetKey(KeyCode.W))
        {
            posDelta.z = zSpeed * speed;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            posDelta.z = -zSpeed * speed;
        };

        if (Input.GetMouseButton(1))
        {
            posDelta.y += Input.GetAxis("Mouse Y") * ySpeed * speed;
        }

        // Q and Z assign y outright, so they override the right-button vertical motion added
        // above.
        if (Input.GetKey(KeyCode.Q))
        {
            posDelta.y = ySpeed * speed;
        }
        else if (Input.GetKey(KeyCode.Z))
        {
            posDelta.y = -ySpeed * speed;
        }

        if (Input.GetKey(KeyCode.D))
        {
            posDelta.x = zSpeed * speed;
        }
        else if (Input.GetKey(KeyCode.A))
        {
            posDelta.x = -zSpeed * speed;
        }
      
        // Angles are wrapped to the signed range before building the rotation, and roll is forced
        // to zero.
        cameraNewRotation = Quaternion.Euler(
            MathExtensions.WrapAngleDegreesSigned(x),
            MathExtensions.WrapAngleDegreesSigned(y),
            0);

        // Rotating the local delta makes W follow the view direction, and deltaTime turns the
        // per-second rate into this frame's step.
        cameraPositionDelta = cameraNewRotation * posDelta * Time.deltaTime;
    }

    /// <summary>
    /// Joystick 2 button 4 gives a speed of 0.05, button 5 gives 1 and neither gives 0.5, and stick
    /// motion is halved again; a full left stick with xSpeed 200 and no button moves 200 × 0.5 ×
    /// 0.5 = 50 units per second.
    /// </summary>
    private void PadControl()
    {
        float speed;

        if (Input.GetKey(KeyCode.Joystick2Button4))
        {
            speed = 0.05f;
        }
        else if (Input.GetKey(KeyCode.Joystick2Button5))
        {
            speed = 1;
        }
        else
        {
            speed = 0.5f;
        }

        Vector3 posDelta = Vector3.zero;

        posDelta.x += Input.GetAxis("LeftStickX") * xSpeed * speed * 0.5f;
        posDelta.y += Input.GetAxis("Trigger") * ySpeed * speed * 0.5f;
        // LeftStickY is subtracted, so its sign is opposite to forward z.
        posDelta.z -= Input.GetAxis("LeftStickY") * zSpeed * speed * 0.5f;

        Vector3 oldEuler = transform.eulerAngles;
        float y = oldEuler.y;
        float x = oldEuler.x;
        float z = oldEuler.z;

        y += Input.GetAxis("RightStickX") * (xSpeed * Time.deltaTime * speed);
        // Right-stick pitch runs at twice the multiplier and is negated when yInvert is set.
        float s = speed * 2 * (yInvert ? -1 : 1);
        x += Input.GetAxis("RightStickY") * (ySpeed * Time.deltaTime * s);

        // Roll changes by one degree per frame, not per second, while the button is held.
        if (Input.GetKey(KeyCode.Joystick2Button0))
        {
            z++;
        }
        else if (Input.GetKey(KeyCode.Joystick2Button1))
        {
            z--;
        }

        cameraNewRotation = Quaternion.Euler(
            MathExtensions.WrapAngleDegreesSigned(x),
            MathExtensions.WrapAngleDegreesSigned(y),
            MathExtensions.WrapAngleDegreesSigned(z));

        cameraPositionDelta = cameraNewRotation * posDelta * Time.deltaTime;

        // The D-pad changes the main camera's field of view each frame, by 0.2 × speed per unit on
        // Y and by speed on X.
        Camera.main.fieldOfView += Input.GetAxis("DPadY") * 0.2f * speed;
        Camera.main.fieldOfView += Input.GetAxis("DPadX") * speed;

    }
}
