/*
 * Formats a rotation's x, y, z and w components with five decimals each, comma-separated, for
 * logs.
 */
using UnityEngine;
public static class QuaternionExtensions
{
    public static string ToLoggableString(this Quaternion rotation)
    {
        return string.Format("{0:F5},{1:F5},{2:F5},{3:F5}", rotation.x, rotation.y, rotation.z, rotation.w);
    }
}
