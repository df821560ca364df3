/*
 * Wraps Unity's immediate-mode GUILayout begin/end pairs in disposable handle structs. A using
 * block opens an area, horizontal group or vertical group, and the matching End call runs when the
 * block exits, even on an exception. The overloads forward their arguments to the matching
 * GUILayout Begin call. Two helpers draw a labelled stepper row whose < and > buttons adjust a
 * number within bounds.
 */
using UnityEngine;
using System;


public static class GUIExtensions
{
    /// <summary>
    /// The handles carry no state, and each Dispose ends whatever GUILayout group is innermost.
    /// Handles must therefore be disposed in reverse order of creation, which nested using blocks
    /// give.
    /// </summary>
    public struct AreaHandle:IDisposable {
        public void Dispose() {
            GUILayout.EndArea();
        }
    }

    public struct HorizontalHandle:IDisposable {
        public void Dispose() {
            GUILayout.EndHorizontal();
        }
    }

    public struct VerticalHandle:IDisposable {
        public void Dispose() {
            GUILayout.EndVertical();
        }
    }

    /// <summary>
    /// Call inside a using statement; discarding the handle leaves the area open.
    /// </summary>
    public static AreaHandle Area(Rect screenRect) {
        GUILayout.BeginArea(screenRect);
        return new AreaHandle();
    }

    public static AreaHandle Area(Rect screenRect, string text) {
        GUILayout.BeginArea(screenRect, text);
        return new AreaHandle();
    }

    public static AreaHandle Area(Rect screenRect, Texture image) {
        GUILayout.BeginArea(screenRect, image);
        return new AreaHandle();
    }

    public static AreaHandle Area(Rect screenRect, GUIContent content) {
        GUILayout.BeginArea(screenRect, content);
        return new AreaHandle();
    }

    public static AreaHandle Area(Rect screenRect, GUIStyle style) {
        GUILayout.BeginArea(screenRect, style);
        return new AreaHandle();
    }

    public static AreaHandle Area(Rect screenRect, string text, GUIStyle style) {
        GUILayout.BeginArea(screenRect, text, style);
        return new AreaHandle();
    }

    public static AreaHandle Area(Rect screenRect, Texture image, GUIStyle style) {
        GUILayout.BeginArea(screenRect, image, style);
        return new AreaHandle();
    }

    public static AreaHandle Area(Rect screenRect, GUIContent content, GUIStyle style) {
        GUILayout.BeginArea(screenRect, content, style);
        return new AreaHandle();
    }

    public static HorizontalHandle Horizontal(params GUILayoutOption[] options) {
        GUILayout.BeginHorizontal(options);
        return new HorizontalHandle();
    }

    public static HorizontalHandle Horizontal(GUIStyle style, params GUILayoutOption[] options) {
        GUILayout.BeginHorizontal(style, options);
        return new HorizontalHandle();
    }

    public static HorizontalHandle Horizontal(string text, GUIStyle style, params GUILayoutOption[] options) {
        GUILayout.BeginHorizontal(text, style, options);
        return new HorizontalHandle();
    }

    public static HorizontalHandle Horizontal(Texture image, GUIStyle style, params GUILayoutOption[] options) {
        GUILayout.BeginHorizontal(image, style, options);
        return new HorizontalHandle();
    }

    public static HorizontalHandle Horizontal(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
        GUILayout.BeginHorizontal(content, style, options);
        return new HorizontalHandle();
    }

    public static VerticalHandle Vertical(params GUILayoutOption[] options) {
        GUILayout.BeginVertical(options);
        return new VerticalHandle();
    }

    public static VerticalHandle Vertical(GUIStyle style, params GUILayoutOption[] options) {
        GUILayout.BeginVertical(style, options);
        return new VerticalHandle();
    }

    public static VerticalHandle Vertical(string text, GUIStyle style, params GUILayoutOption[] options) {
        GUILayout.BeginVertical(text, style, options);
        return new VerticalHandle();
    }

    public static VerticalHandle Vertical(Texture image, GUIStyle style, params GUILayoutOption[] options) {
        GUILayout.BeginVertical(image, style, options);
        return new VerticalHandle();
    }

    public static VerticalHandle Vertical(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
        GUILayout.BeginVertical(content, style, options);
        return new VerticalHandle();
    }

    public static int IntField(string label, int value, int increment, int min, int max)
    {
        // Holding left shift multiplies the step by ten for this call only, so an increment of 5
        // becomes 50.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            increment *= 10;
        }

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label(label);
            // GUILayout.Button returns true on the frame it is clicked, so the value moves one
            // step per click and is clamped at min.
            if (GUILayout.Button("<", GUILayout.Width(20)))
            {
                value -= increment;
                value = Math.Max(value, min);
            }

            // The shared skin's label alignment is changed only for the number and restored right
            // after, so other labels keep their alignment.
            TextAnchor oldAlignment = GUI.skin.label.alignment;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            // The fixed 30-pixel width keeps the row layout the same as the digit count changes.
            GUILayout.Label(value.ToString(), GUILayout.Width(30));
            GUI.skin.label.alignment = oldAlignment;

            if (GUILayout.Button(">", GUILayout.Width(20)))
            {
                value += increment;
                value = Math.Min(value, max);
            }
        }
        GUILayout.EndHorizontal();

        // The caller must store the returned value and pass it back on the next frame; the field
        // keeps no state of its own.
        return value;
    }

    public static float FloatField(string label, float value, float increment, float min, float max)
    {
        if (Input.GetKey(KeyCode.LeftShift))
        {
            increment *= 10;
        }

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label(label);
            if (GUILayout.Button("<", GUILayout.Width(20)))
            {
                value -= increment;
                value = Math.Max(value, min);
            }

            TextAnchor oldAlignment = GUI.skin.label.alignment;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            // Shows at most two decimals, so 2.5 shows as 2.5 and 3 as 3, while the returned value
            // keeps full precision.
            GUILayout.Label(value.ToString("0.##"), GUILayout.Width(30));
            GUI.skin.label.alignment = oldAlignment;

            if (GUILayout.Button(">", GUILayout.Width(20)))
            {
                value += increment;
                // Each button clamps only on the side it moves toward, so a value already outside
                // [min, max] stays there until a button moves it.
                value = Math.Min(value, max);
            }
        }
        GUILayout.EndHorizontal();

        return value;
    }
}
