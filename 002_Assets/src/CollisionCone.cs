/*
 * Describes a cone by apex, axis, angle from the axis in degrees and length, caches that angle's
 * sine and cosine, and tests the cone against a CollisionSphere.
 */
using System;
using UnityEngine;
public class CollisionCone
{
    public Vector3 m_Origin;
    public Vector3 m_Direction;
    public float m_Angle;
    public float m_Length;
    public float m_SinAngle;
    public float m_CosAngle;
    public CollisionCone(Vector3 origin, Vector3 direction, float angle, float length)
    {
        Set(origin, direction, angle, length);
    }
    public void Set(Vector3 origin, Vector3 direction, float angle, float length)
    {
        m_Origin = origin;
        m_Direction = direction;
        m_Angle = angle;
        m_Length = length;
        m_CosAngle = Mathf.Cos(m_Angle * ((float)Math.PI / 180f));
        m_SinAngle = Mathf.Sin(m_Angle * ((float)Math.PI / 180f));
    }
    public bool IntersectsSphere(CollisionSphere sphere)
    {
        Vector3 vector = sphere.m_Position - m_Origin;
        float num = sphere.m_Radius * sphere.m_Radius;
        float sqrMagnitude = vector.sqrMagnitude;
        // An apex inside the sphere counts as a hit.
        if (sqrMagnitude <= num)
        {
            return true;
        }
        float num2 = Vector3.Dot(vector, m_Direction);
        float num3 = num2 * num2;
        float num4 = m_CosAngle * m_CosAngle;
        // The centre lies within the cone angle and ahead of the apex. Squares avoid a square
        // root, and the dot product gives the cosine only for a unit-length m_Direction. For
        // example, at 30° cos² is 0.75, and a centre 10 along the axis passes because 100 ≥ 75.
        if (num3 >= sqrMagnitude * num4 && num2 > 0f)
        {
            return true;
        }
        // num5 is the centre's distance from the axis and num6 its projection onto the nearer cone
        // edge. The sphere touches that edge when sqrMagnitude − num6² ≤ r², and num6 ≥ 0 keeps
        // the contact ahead of the apex.
        float num5 = Mathf.Sqrt(Mathf.Abs(sqrMagnitude - num3));
        float num6 = m_CosAngle * num2 + m_SinAngle * num5;
        float num7 = num6 * num6 - sqrMagnitude + num;
        return (double)num7 >= 0.0 && (double)num6 >= 0.0;
    }
}
