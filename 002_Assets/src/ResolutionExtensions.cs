/*
 * Formats a resolution as width x height at refresh rate, for example 1920x1080@60Hz.
 */
using UnityEngine;
public static class ResolutionExtensions
{
    public static string ToLoggableString(this Resolution resolution)
    {
        return string.Format("{0}x{1}@{2}Hz", resolution.width, resolution.height, resolution.refreshRate);
    }
}
