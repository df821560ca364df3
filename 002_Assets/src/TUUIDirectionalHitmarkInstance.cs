/*
 * Points a hit marker toward its stored hit direction, relative to the main camera's yaw, by
 * turning its parent about Z each frame. SetDestroy removes the parent.
 */
using UnityEngine;

public class TUUIDirectionalHitmarkInstance : MonoBehaviour
{
    public float hit; // this travel direction

    ThirdPersonCamera m_ThirdPersonCamera;

    void Start()
    {
        GameObject go = Camera.main.gameObject;
        m_ThirdPersonCamera = go.GetComponent<ThirdPersonCamera>();
    }

    void Update()
    {
        // For example, hit 90 with camera yaw 30 gives 60.
        float targetRotation = MathExtensions.WrapAngleDegreesSigned(hit - m_ThirdPersonCamera.transform.rotation.eulerAngles.y);

        gameObject.transform.parent.transform.localRotation = Quaternion.Euler(0, 0, -(targetRotation));
    }

    void SetDestroy()
    {
        Destroy(gameObject.transform.parent.gameObject);
    }
}
