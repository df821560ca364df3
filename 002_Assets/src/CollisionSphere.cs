/*
 * Plain position-and-radius sphere, used as the target of the cone intersection test.
 */
using UnityEngine;
public class CollisionSphere
{
    public Vector3 m_Position;
    public float m_Radius;
    public CollisionSphere(Vector3 position, float radius)
    {
        m_Position = position;
        m_Radius = radius;
    }
}
