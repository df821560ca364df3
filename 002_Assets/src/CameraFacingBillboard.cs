/*
 * Turns the object each late update to face the main camera fully, including tilt, easing toward
 * it at the speed rate.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    public float speed = 128.0f;

    private void LateUpdate()
    {
        if (Camera.main == null) {
            return;
        }

        Vector3 dir = (Camera.main.transform.position - transform.position);

        Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, Mathf.Clamp01(speed * Time.deltaTime));
    }
}
