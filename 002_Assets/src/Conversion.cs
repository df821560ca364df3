/*
 * Static helpers that pack floats, angles, Euler rotations and unit directions into bytes, ushorts
 * or uints. Each Pack method has a matching Unpack method that reverses its scaling, with some
 * loss of precision.
 */
using System;
using UnityEngine;

public class Conversion
{
    #region 4 Bit Decimal Floats

    /// <summary>
    /// Packs a float into 1 byte with 4 fractional bits by multiplying by 16 and clamping at 255. converts back by dividing by 16 again    
    /// </summary>
    static public byte PackUnsignedFloat44(float inFloat)
    {
        // Inputs of 16 or more clamp to 255, which unpacks to 15.9375. For example, 2.5 packs to
        // 40 and unpacks to 2.5, while 2.51 also truncates to 40.
        return (inFloat >= 16) ? byte.MaxValue : (byte)(inFloat * 16);
    }

    static public float UnpackUnsignedFloat44(byte inByte)
    {
        return inByte / 16.0f;
    }

    #endregion 4 Bit Decimal Floats

    #region 1 Byte Decimal Floats

    /// <summary>
    /// Packs a float into 1 byte by multiplying by 255. converts back by dividing by 255 again    
    /// </summary>
    static public byte PackUnsignedFloat01(float inFloat)
    {
        // Inputs of 1 or more clamp to 255; 0.5 packs to 127, which unpacks to about 0.498.
        return (inFloat >= 1) ? byte.MaxValue : (byte)(inFloat * 255);
    }

    static public float UnpackUnsignedFloat01(byte inByte)
    {
        return inByte / 255.0f;
    }

    #endregion 1 Byte Decimal Floats

    #region Angles

    static public ushort PackAngle16(float inAngle)
    {
		// The wrapped angle is scaled from a 360-degree span onto 0..65535; 90 degrees packs to
		// 16383 and unpacks to about 89.99.
		return (ushort)(MathUtility.WrapAngleDegreesUnsigned(inAngle) / 360 * ushort.MaxValue);
    }

    static public float UnpackAngle16(ushort inAngle)
    {
        float angle = inAngle;
        return MathUtility.WrapAngleDegreesSigned(angle * 360 / ushort.MaxValue);
    }

    static public uint PackEulerRotation(Vector3 v)
    {
        uint x = (uint)(MathUtility.WrapAngleDegreesUnsigned(v.x) / 360 * 0x7FF);
        uint y = (uint)(MathUtility.WrapAngleDegreesUnsigned(v.y) / 360 * 0x7FF);
        uint z = (uint)(MathUtility.WrapAngleDegreesUnsigned(v.z) / 360 * 0x3FF);
        // x and y get 11 bits each and z gets 10, laid out as x in bits 21-31, y in bits 10-20 and
        // z in bits 0-9.
        return x << 21 | y << 10 | z;
    }

    static public Vector3 UnpackEulerRotation(uint packed)
    {
        float x = (packed >> 21 & 0x7FF);
        x = x * 360 / 0x7FF;
        float y = (packed >> 10 & 0x7FF);
        y = y * 360 / 0x7FF;
        float z = (packed & 0x3FF);
        z = z * 360 / 0x3FF;
        return new Vector3(x, y, z);
    }

    #endregion

    #region Direction

    static public uint PackDirection(Vector3 dir)
    {
        dir.Normalize();

        // Normalized components are shifted to 0..2 before scaling; (0,1,0) packs to x 1023, y
        // 1022, z 1023 and unpacks back to (0,1,0).
        uint x = (uint)((dir.x + 1) * 0x3FF);
        uint y = (uint)((dir.y + 1) * 0x1FF);
        uint z = (uint)((dir.z + 1) * 0x3FF);
        return x << 21 | y << 11 | z;
    }

    static public Vector3 UnpackDirection(uint packed)
    {
        float x = (packed >> 21 & 0x7FF);
        x = x / 0x3FF - 1;
        float y = (packed >> 11 & 0x3FF);
        y = y / 0x1FF - 1;
        float z = (packed & 0x7FF);
        z = z / 0x3FF - 1;
        return new Vector3(x, y, z);
    }

    #endregion
}
