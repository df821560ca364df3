/*
 * Runs a pre-game camera that cuts between random interest points. OnEnable subscribes to the game
 * mode initialised callback. On that callback, if the ruleset uses interest points, the component
 * disables the ThirdPersonCamera and cuts at once, then cuts again each time the timer runs out.
 * Otherwise it disables itself. OnDisable unsubscribes and turns the third-person camera back on
 * if one was found.
 */
using UnityEngine;

/// <summary>
/// Controls a camera in the pre game before spawning players.
/// </summary>
public class WaitForPlayersCameraComponent : MonoBehaviour
{
    public float m_timeBetweenCameraCuts = 3.0f;
    /// <summary>
    /// The initial negative value does not matter, because CutCamera resets the timer before Update
    /// starts counting.
    /// </summary>
    private float m_nextCameraCutIn = -1.0f;

    private ThirdPersonCamera otherCamera;
    private CameraInterestPointComponent m_currentPoint;
    private bool isReady = false;

    private void OnEnable()
    {
        GameModeManager.OnInitialisedCallback += OnInitialise;
        // Update stays idle until OnInitialise sets this, even while the component is enabled.
        isReady = false;
    }

    void OnDisable()
    {
        GameModeManager.OnInitialisedCallback -= OnInitialise;

        if(otherCamera)
        {
            // Enable the normal camera control
            otherCamera.enabled = true;
        }
    }

    void OnInitialise()
    {
        if(GameModeManager.Get().GameModeRuleset.UseCameraInterestPoints)
        {

            isReady = true;
            otherCamera = gameObject.GetComponent<ThirdPersonCamera>();
            if(otherCamera)
            {
                otherCamera.enabled = false;
            }
            CutCamera();
        }
        else
        {
            // Disabling runs OnDisable, which unsubscribes. otherCamera has not been looked up on
            // this path, so no camera is re-enabled then.
            enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(isReady)
        {
            // With the default of 3 seconds at 60 frames per second, a cut happens about every 180
            // frames.
            m_nextCameraCutIn -= Time.deltaTime;

            if(m_nextCameraCutIn <= 0.0f)
            {
                CutCamera();
            }
        }
    }

    /// <summary>
    /// Pick a new random point of interest component, and move the camera to it.
    /// </summary>
    void CutCamera()
    {
        // The current point is passed in, and the result replaces it. A null result means no
        // usable point was found.
        m_currentPoint = CameraInterestPointComponent.GetRandomPoint(m_currentPoint);

        if (!m_currentPoint)
        {
            IGameUI.PrimaryNotification("PLEASE ADD SOME 'CameraInterestPointComponent' to this level", true, (int)m_timeBetweenCameraCuts);
            // Without any interest points, the camera is parked at a fixed pose and the timer is
            // rescheduled, so the notice repeats each interval.
            gameObject.transform.position = new Vector3(256, 256, 256);
            gameObject.transform.rotation = Quaternion.Euler(new Vector3(280.0f, 300.0f, 0.0f));
            m_nextCameraCutIn = m_timeBetweenCameraCuts;
            return;
        }

        gameObject.transform.position = m_currentPoint.transform.position;
        gameObject.transform.rotation = m_currentPoint.transform.rotation;
        m_nextCameraCutIn = m_timeBetweenCameraCuts;
    }
}
