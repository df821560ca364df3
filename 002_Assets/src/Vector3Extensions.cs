/*
 * Vector3 helpers reached through several global aliases: a NaN sentinel, component replacement,
 * horizontal-plane lengths and comparisons, direction-to-rotation conversion and log formatting.
 */
global using VectorExtensions = Vector3Extensions;
global using VectorHelper = Vector3Extensions;
global using VectorUtils = Vector3Extensions;
using UnityEngine;
public static class Vector3Extensions
{
    public static readonly Vector3 NaN = new Vector3(float.NaN, float.NaN, float.NaN);
    public static bool IsNaN(this Vector3 vector)
    {
        return float.IsNaN(vector.x) || float.IsNaN(vector.y) || float.IsNaN(vector.z);
    }
    public static Vector3 WithX(this Vector3 vector, float x)
    {
        // Vector3 is a struct passed by value, so the caller's vector is unchanged and a modified
        // copy is returned.
        vector.x = x;
        return vector;
    }
    public static Vector3 WithY(this Vector3 vector, float y)
    {
        vector.y = y;
        return vector;
    }
    public static Vector3 WithZ(this Vector3 vector, float z)
    {
        vector.z = z;
        return vector;
    }
    public static float MagnitudeXZ(this Vector3 vector)
    {
        return Mathf.Sqrt(vector.x * vector.x + vector.z * vector.z);
    }
    public static float SqrMagnitudeXZ(this Vector3 vector)
    {
        return vector.x * vector.x + vector.z * vector.z;
    }
    public static bool EqualsXz(this Vector3 vector, Vector3 other)
    {
        // Y is zeroed on both sides, and Unity's Vector3 == compares within a small tolerance
        // rather than exactly.
        return vector.WithY(0f) == other.WithY(0f);
    }
    public static bool NotEqualsXz(this Vector3 vector, Vector3 other)
    {
        return vector.WithY(0f) != other.WithY(0f);
    }
    public static Quaternion AlignToDir(this Vector3 direction)
    {
        // Pitch is the angle of -y above the horizontal length, yaw is atan2(x, z), and there is
        // no roll: (0, 0, 1) gives identity and (1, 0, 0) yaws 90°.
        float f = Mathf.Atan2(0f - direction.y, Mathf.Sqrt(direction.x * direction.x + direction.z * direction.z));
        float f2 = Mathf.Atan2(direction.x, direction.z);
        return Quaternion.Euler((float)((double)f * (180.0 / (double)Mathf.PI)), (float)((double)f2 * (180.0 / (double)Mathf.PI)), 0f);
    }
    public static string ToLoggableString(this Vector3 vector)
    {
        return string.Format("{0:F5},{1:F5},{2:F5}", vector.x, vector.y, vector.z);
    }
    public static float SqrDistance(this Vector3 vector, Vector3 other)
    {
        return (vector - other).sqrMagnitude;
    }
    public static bool Approximate(this Vector3 vector, Vector3 other, float tolerance)
    {
        // The test is strict, so a distance equal to the tolerance is not approximate.
        return (vector - other).sqrMagnitude < tolerance * tolerance;
    }
    public static Vector2 GetXYAngles(this Vector3 direction)
    {
        float num = Mathf.Atan2(direction.x, direction.z) * (180f / (float)Mathf.PI);
        float magnitude = direction.magnitude;
        // Gives the same pitch and yaw as AlignToDir as (x, y) degrees. A zero vector divides 0 by
        // 0 and gives a NaN pitch.
        float num2 = Mathf.Asin(direction.y / magnitude) * (180f / (float)Mathf.PI);
        return new Vector2(0f - num2, num);
    }
    public static Vector3 WrapAngleDegreesSigned(this Vector3 angles)
    {
        return new Vector3(angles.x.WrapAngleDegreesSigned(), angles.y.WrapAngleDegreesSigned(), angles.z.WrapAngleDegreesSigned());
    }
}
