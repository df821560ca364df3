/*
 * Yaws the object each frame to face the main camera, easing toward that heading.
 */
using UnityEngine;

public class BillboardAroundAxis : MonoBehaviour
{
    public float speed = 128.0f;

    private void Update() {
        if (Camera.main == null) {
            return;
        }

        Vector3 dir = (Camera.main.transform.position - transform.position);
        dir.y = 0;

        Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);
        // At 60 fps, 128 × 0.0167 ≈ 2.1 is clamped to 1, so the default speed snaps straight to
        // the camera.
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, Mathf.Clamp01(speed * Time.deltaTime));
    }
}
