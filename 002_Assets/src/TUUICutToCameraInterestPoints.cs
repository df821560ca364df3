/*
 * Turns the main camera into a slideshow of CameraInterestPointComponent positions while enabled,
 * switching the ThirdPersonCamera off meanwhile. Every m_timeBetweenCameraCuts seconds it jumps to
 * a random point. Without any points it parks the camera at a fixed pose and shows a notice.
 */
using UnityEngine;

public class TUUICutToCameraInterestPoints : MonoBehaviour {

    public float m_timeBetweenCameraCuts = 3f;
    float m_nextCameraCutIn = -1f;
    CameraInterestPointComponent m_currentPoint;

    bool m_initialized = false;

    ThirdPersonCamera otherCamera;
    GameObject MainCameraObj;

	// Use this for initialization
	void Start () {
        // Awake may run before a main camera exists, so Start retries the lookup.
        if (!m_initialized)
        {
            Awake();
        }
    }

    void Awake()
    {
        MainCameraObj = Camera.main != null ? Camera.main.gameObject : null;
        m_initialized = MainCameraObj != null;
        if (m_initialized)
        {
            otherCamera = MainCameraObj.GetComponent<ThirdPersonCamera>();
        }
    }

    void OnEnable()
    {
        if (otherCamera != null)
        {
            // Stops the third-person camera during the cuts and cuts at once; OnDisable turns it
            // back on.
            otherCamera.enabled = false;
        }
        CutCamera();
    }

    void OnDisable()
    {
        if (otherCamera != null)
        {
            otherCamera.enabled = true;
        }
    }

	// Update is called once per frame
	void Update () {

        m_nextCameraCutIn -= Time.deltaTime;
        if (m_nextCameraCutIn <= 0)
        {
            CutCamera();
        }
	}

    void CutCamera()
    {
        m_currentPoint = CameraInterestPointComponent.GetRandomPoint(m_currentPoint);
        if (!m_currentPoint)
        {
            MainCameraObj.transform.position = new Vector3(256, 256, 256);
            MainCameraObj.transform.rotation = Quaternion.Euler(new Vector3(280, 300, 0));
            // The notice lasts one cut interval, truncated to whole seconds.
            IGameUI.PrimaryNotification("PLEASE ADD SOME 'CameraInterestPointComponent' to this level", true, (int)m_timeBetweenCameraCuts, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);
            m_nextCameraCutIn = m_timeBetweenCameraCuts;
            return;
        }

        if (MainCameraObj != null)
        {
            MainCameraObj.transform.position = m_currentPoint.transform.position;
            MainCameraObj.transform.rotation = m_currentPoint.transform.rotation;
        }
        m_nextCameraCutIn = m_timeBetweenCameraCuts;
    }
}
