/*
 * Describes a capsule by centre, axis, length and radius, and computes its tip points and the
 * segment between its cap centres under a rotation, with no translation added. The end-point
 * fields keep their last values until a Set method runs again.
 */
using UnityEngine;
public class CollisionCapsule
{
    public Vector3 m_Centre;
    public Vector3 m_Direction;
    public float m_Length;
    public float m_Radius;
    public Vector3 m_CapsuleStartPoint;
    public Vector3 m_CapsuleEndPoint;
    public Vector3 m_CylinderStartPoint;
    public Vector3 m_CylinderEndPoint;
    public CollisionCapsule(Vector3 centre, Vector3 direction, float length, float radius)
    {
        m_Direction = direction;
        m_Radius = radius;
        // Length is at least the diameter, so the cylinder half-length L/2 − r is not negative for
        // a non-negative radius: length 1 with radius 1 becomes 2, and both cylinder points meet
        // at the centre.
        m_Length = Mathf.Max(length, m_Radius * 2f);
        m_Centre = centre;
    }
    public Vector3 CentrePoint(Quaternion rotation)
    {
        return rotation * m_Centre;
    }
    public void SetCapsuleEndPoints(Quaternion rotation)
    {
        Vector3 vector = rotation * m_Direction;
        Vector3 vector2 = rotation * m_Centre;
        m_CapsuleStartPoint = vector2 - m_Length * vector * 0.5f;
        m_CapsuleEndPoint = vector2 + m_Length * vector * 0.5f;
    }
    public void SetCylinderEndPoints(Quaternion rotation)
    {
        Vector3 vector = rotation * m_Direction;
        Vector3 vector2 = rotation * m_Centre;
        m_CylinderStartPoint = vector2 - (m_Length * 0.5f - m_Radius) * vector;
        m_CylinderEndPoint = vector2 + (m_Length * 0.5f - m_Radius) * vector;
    }
}
