/*
 * Independent static numeric helpers, reached through several global aliases, that keep no state:
 * angle wrapping, floored integer division and modulo, overlap tests, interpolation steps, integer
 * powers and bit tricks. The screen-based ones read Screen.width and Screen.height at call time.
 */
global using MathUtil = MathExtensions;
global using MathUtility = MathExtensions;
global using MathfExt = MathExtensions;
global using Mathx = MathExtensions;
using System;
using System.Collections.Generic;
using UnityEngine;
public static class MathExtensions
{
    public const float TWO_PI = (float)Math.PI * 2f;
    public static float ClampedSqrt(this float value)
    {
        // Zero or negative input gives 0 instead of NaN.
        return (!(value <= 0f)) ? Mathf.Sqrt(value) : 0f;
    }
    public static float WrapAngleDegreesSigned(this float angle)
    {
        // Wraps into [-180, 180] with one remainder. Since % keeps the dividend's sign, 190
        // becomes -170 and -190 becomes 170, while ±180 stay as they are.
        if (angle < -180f || angle > 180f)
        {
            angle %= 360f;
            if (angle < -180f)
            {
                angle += 360f;
            }
            else if (angle > 180f)
            {
                angle -= 360f;
            }
        }
        return angle;
    }
    public static float WrapAngleDegreesUnsigned(this float angle)
    {
        // The result lies in [0, 360]: 720 becomes 0, -30 becomes 330, and 360 itself is returned
        // unchanged.
        if (angle < 0f || angle > 360f)
        {
            angle %= 360f;
            if (angle < 0f)
            {
                angle += 360f;
            }
        }
        return angle;
    }
    public static float DeltaAngleRadians(float current, float target)
    {
        // Converts to degrees to reuse Mathf.DeltaAngle's shortest signed difference, then
        // converts back to radians.
        return (float)Math.PI / 180f * Mathf.DeltaAngle(180f / (float)Math.PI * current, 180f / (float)Math.PI * target);
    }
    public static int ModUnsigned(this int value, int modulus)
    {
        // Floored modulo for a positive modulus, without branching. For a negative value, num is
        // modulus − 1 and the dividend moves up by one, so -1 mod 4 gives 0 % 4 + 3 = 3, and -5
        // gives -4 % 4 + 3 = 3.
        int num = value >> 31 & modulus - 1;
        return (value + (int)((uint)value >> 31)) % modulus + num;
    }
    public static double ModUnsigned(this double value, double modulus)
    {
        double num = value % modulus;
        if (num < 0.0)
        {
            num += modulus;
        }
        return num;
    }
    public static int DivRoundDown(this int value, int divisor)
    {
        // Floors instead of truncating for a positive divisor: -1 / 4 becomes 0 / 4 − 1 = -1,
        // while 5 / 4 stays 1.
        int num = (int)((uint)value >> 31);
        return (value + num) / divisor - num;
    }
    public static int DivRoundUp(this int value, int divisor)
    {
        // Truncation already rounds non-positive values up. Positive ones use (value − 1) /
        // divisor + 1, so 7 / 4 gives 2.
        if (value <= 0)
        {
            return value / divisor;
        }
        return (value - 1) / divisor + 1;
    }
    public static float InvertScreenYPos(this float y)
    {
        return 1f - y;
    }
    public static bool CircleIntersectsRectangle(Vector2 centre, float radius, Rect rect)
    {
        // The nearest rectangle point is found by clamping, and because the comparison is strict,
        // a circle that only touches does not count.
        float num = Mathf.Clamp(centre.x, rect.xMin, rect.xMax);
        float num2 = Mathf.Clamp(centre.y, rect.yMin, rect.yMax);
        float num3 = centre.x - num;
        float num4 = centre.y - num2;
        float num5 = num3 * num3 + num4 * num4;
        return num5 < radius * radius;
    }
    public static bool RectangleIntersectsRectangle(Rect first, Rect second)
    {
        // Edges that only touch count as overlapping.
        return first.xMax >= second.xMin && first.xMin <= second.xMax && first.yMax >= second.yMin && first.yMin <= second.yMax;
    }
    public static bool IsRectangleOnScreen(Rect rect)
    {
        return rect.xMax >= 0f && rect.xMin <= (float)Screen.width && rect.yMax >= 0f && rect.yMin <= (float)Screen.height;
    }
    private static float AmountOutsideOfRange(this float value, float min, float max)
    {
        if (value < min)
        {
            return min - value;
        }
        if (value > max)
        {
            return value - max;
        }
        return 0f;
    }
    public static float SqrDistanceToRectangle(this Vector2 point, Rect rect)
    {
        // Points on the border fall through as well and give 0, since both overshoots are then 0.
        if (point.x > rect.xMin && point.x < rect.xMax && point.y > rect.yMin && point.y < rect.yMax)
        {
            return 0f;
        }
        float num = AmountOutsideOfRange(point.x, rect.xMin, rect.xMax);
        float num2 = AmountOutsideOfRange(point.y, rect.yMin, rect.yMax);
        return num * num + num2 * num2;
    }
    public static T Max<T>(T first, T second)
    {
        // On a tie the second argument is returned.
        return (!(Comparer<T>.Default.Compare(first, second) > 0)) ? second : first;
    }
    public static void AdjustRectangleForAspectRatio(ref Rect rect, bool unused = false)
    {
        // Width is scaled by height over width, both sizes are clamped to [0, 1], and the centre
        // is kept. At 1920×1080, a width of 0.8 becomes 0.45.
        float num = (float)Screen.height / (float)Screen.width;
        float num2 = Mathf.Clamp01(rect.width * num);
        float num3 = Mathf.Clamp01(rect.height);
        rect.Set(rect.center.x - num2 * 0.5f, rect.center.y - num3 * 0.5f, num2, num3);
    }
    public static float FrameCompensatedInterpRate(float rate, float deltaTime)
    {
        // Capped at 1, so a long frame cannot push an interpolation past its target.
        return Mathf.Min(rate * deltaTime, 1f);
    }
    public static float LerpMinMax(float current, float target, float rate, float minStep, float maxStep)
    {
        // minStep and maxStep bound the signed step, not the result.
        return current + Mathf.Clamp((target - current) * rate, minStep, maxStep);
    }
    public static float RemapValueInRange(this float value, float inMin, float inMax, float outMin = 0f, float outMax = 1f)
    {
        float num = inMax - inMin;
        // An empty or reversed input range gives 0, not outMin.
        if (num <= 0f)
        {
            return 0f;
        }
        // 15 in [10, 20] maps to 0.5 with the default output range, and values outside the input
        // range are clamped.
        return outMin + (outMax - outMin) * Mathf.Clamp01((value - inMin) / num);
    }
    public static Vector3 GetPointOnArcAngle(Vector3 centre, float radius, float angle)
    {
        // The angle is in radians, measured from +Z toward +X on the XZ plane.
        return centre + new Vector3(Mathf.Sin(angle) * radius, 0f, Mathf.Cos(angle) * radius);
    }
    public static float AdjustAngle2Pi(float angle)
    {
        float num;
        // Whole turns are added or subtracted, one per loop pass, until the angle lies in [0, 2π].
        for (num = angle; num < 0f; num += (float)Math.PI * 2f)
        {
        }
        for (; num > (float)Math.PI * 2f; num -= (float)Math.PI * 2f)
        {
        }
        return num;
    }
    public static int IntPow(this int value, int exponent)
    {
        int num = 1;
        // Square-and-multiply. For 3^5, the odd bit sets num to 3 and value to 9, squaring gives
        // 81 with exponent 1, and the result is 3 × 81 = 243. An exponent of 0 or less returns 1.
        while (exponent > 1)
        {
            if ((exponent & 1) != 0)
            {
                num *= value;
            }
            value *= value;
            exponent >>= 1;
        }
        if (exponent == 1)
        {
            return num * value;
        }
        return num;
    }
    public static long LongPow(this long value, long exponent)
    {
        // Same square-and-multiply as IntPow, on 64-bit values.
        long num = 1L;
        while (exponent > 1)
        {
            if ((exponent & 1) != 0L)
            {
                num *= value;
            }
            value *= value;
            exponent >>= 1;
        }
        if (exponent == 1)
        {
            return num * value;
        }
        return num;
    }
    public static int Hcf(int first, int second)
    {
        // Euclid's algorithm after putting the larger argument first; Hcf(0, 0) is 0.
        if (second > first)
        {
            int num = first;
            first = second;
            second = num;
        }
        while (second != 0)
        {
            int num = first % second;
            first = second;
            second = num;
        }
        return first;
    }
    public static int CountBits(this uint value)
    {
        // Parallel bit count: pairs, then nibbles, then bytes are summed, and the low byte ends up
        // holding the total.
        value = (value & 0x55555555) + ((value >> 1) & 0x55555555);
        value = (value & 0x33333333) + ((value >> 2) & 0x33333333);
        value = (value + (value >> 4)) & 0xF0F0F0F;
        value += value >> 8;
        value += value >> 16;
        return (int)(value & 0xFF);
    }
    public static int CountBits(this ulong value)
    {
        // Same scheme widened to 64 bits, with a final fold of the upper half.
        value = (value & 0x5555555555555555L) + ((value >> 1) & 0x5555555555555555L);
        value = (value & 0x3333333333333333L) + ((value >> 2) & 0x3333333333333333L);
        value = (value + (value >> 4)) & 0xF0F0F0F0F0F0F0FL;
        value += value >> 8;
        value += value >> 16;
        value += value >> 32;
        return (int)(value & 0xFF);
    }
    public static uint Pow2Up(this uint value)
    {
        // Subtracting one and smearing the top bit down keeps exact powers unchanged, so 5 → 4 → 7
        // → 8. An input of 0 wraps round and returns 0.
        value--;
        value |= value >> 1;
        value |= value >> 2;
        value |= value >> 4;
        value |= value >> 8;
        value |= value >> 16;
        return value + 1;
    }
    public static uint Pow2Down(this uint value)
    {
        // Clears every bit below the highest set one: 5 gives num 3, and 5 & ~3 = 4. Zero stays 0.
        uint num = value >> 1;
        num |= num >> 1;
        num |= num >> 2;
        num |= num >> 4;
        num |= num >> 8;
        num |= num >> 16;
        return value & ~num;
    }
    public static bool IsPow2(this int value)
    {
        // Zero also counts as a power of two here.
        return (value & -value) == value;
    }
    public static bool IsPow2(this long value)
    {
        return (value & -value) == value;
    }
    public static int BitsRequired(this uint value)
    {
        // Binary search for the bit length. For 5, the ≥ 4 step adds 2, the ≥ 1 step adds 1 and
        // leaves 0, giving 3. The final add picks up a leftover 1, so 2 gives 2, and 0 gives 0.
        int num = 0;
        if (value >= 65536)
        {
            value >>= 16;
            num += 16;
        }
        if (value >= 256)
        {
            value >>= 8;
            num += 8;
        }
        if (value >= 16)
        {
            value >>= 4;
            num += 4;
        }
        if (value >= 4)
        {
            value >>= 2;
            num += 2;
        }
        if (value >= 1)
        {
            value >>= 1;
            num++;
        }
        return num + (int)value;
    }
    public static uint BitReverse(this uint value, int bitCount)
    {
        uint num = 0u;
        // Only the low bitCount bits are reversed and higher bits are dropped, so 0b0011 with 4
        // gives 0b1100.
        for (; bitCount > 0; bitCount--)
        {
            num = (num << 1) | (value & 1);
            value >>= 1;
        }
        return num;
    }
}
