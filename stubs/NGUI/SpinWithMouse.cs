// Stand-in for the NGUI toolkit's example script SpinWithMouse: dragging over the object turns the
// target about its up axis; SpinToZero turns it back a step towards its resting yaw of 180 degrees
// (facing the viewer), which is where the garage's spin-back loop stops.
using UnityEngine;

public class SpinWithMouse : MonoBehaviour
{
    public Transform target;
    public float speed = 1f;

    private void OnDrag(Vector2 delta)
    {
        if (!enabled || target == null) return;
        target.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * speed, 0f) * target.localRotation;
    }

    /// <summary>Turns the target the fraction t of the way back to its resting yaw.</summary>
    public void SpinToZero(float t)
    {
        if (target == null) return;
        Vector3 euler = target.localRotation.eulerAngles;
        euler.y = Mathf.LerpAngle(euler.y, 180f, t);
        target.localRotation = Quaternion.Euler(euler);
    }
}
