/*
 * Packs values into a byte array one bit at a time, least significant bit first, and reads them
 * back in the same order. Writes advance writePosition and reads advance readPosition over one
 * shared buffer, so a reader must call the Read methods in the same order and with the same bit
 * counts the writer used. Angles, scaled floats and vectors are quantized into fewer bits, and any
 * precision lost to truncation is not recovered on read.
 */
using System;
using UnityEngine;

public class BitBuffer {
	public const int DEFAULT_POSITION_BITCOUNT = 19;

	private byte[] buffer;
	public BitBuffer(int bitCount) {
		// Rounds up to whole bytes, so 13 bits gives 2 bytes.
		buffer = new byte[(bitCount + 7) / 8];
		readPosition = writePosition = 0;
	}

	public BitBuffer(byte[] data) {
		buffer = new byte[data.Length];
		CopyFrom(data);
	}

	public int size {
		get {
			return buffer.Length * 8;
		}
	}

	private int readPosition {
		get;
		set;
	}
	private int remaining {
		get {
			return size - readPosition;
		}
	}
	private int readBytePosition {
		get {
			return readPosition / 8;
		}
	}

	private int writePosition {
		get;
		set;
	}
	private int capacity {
		get {
			return size - writePosition;
		}
	}
	private int writeBytePosition {
		get {
			return writePosition / 8;
		}
	}

	public void CopyFrom(byte[] data) {
		if (buffer.Length < data.Length) {
			buffer = new byte[data.Length];
		}
		data.CopyTo(buffer, 0);
		// The whole buffer counts as written, even when it is longer than data, and reading
		// restarts at bit 0.
		readPosition = 0;
		writePosition = size;
	}

	public void Reset() {
		readPosition = writePosition = 0;
	}

	public byte[] ByteArray() {
		// Rounds the written bits up to whole bytes, so 19 bits gives 3. When that equals the
		// buffer length, the internal array itself is returned rather than a copy.
		int writeByteTotal = (writePosition + 7) / 8;
		if (buffer.Length == writeByteTotal) {
			return buffer;
		}

		var byteArray = new byte[writeByteTotal];
		System.Buffer.BlockCopy(buffer, 0, byteArray, 0, writeByteTotal);
		return byteArray;
	}

	private void Grow() {
		// Adds 32 bytes (256 bits) per call.
		int growth = 4 * 8;
		Array.Resize(ref buffer, buffer.Length + growth);
	}

	public void WriteBits(uint value, int bitCount) {
		if (bitCount > 32) {
			throw new ArgumentException(bitCount + " > " + 32);
		}
		if (bitCount > capacity) {
			Grow();
		}
		// Clears the bits above bitCount so they cannot spill into later positions. The 32-bit
		// case is skipped because C# masks a uint shift count to 5 bits.
		if (bitCount < 32) {
			value &= (1u << bitCount) - 1u;
		}
		int m_BitOffset = writePosition & 7;
		// A partly filled byte is topped up first. With writePosition 3 and bitCount 5, the value
		// is shifted left by 3 and ORed above the 3 earlier bits, which ends exactly on the next
		// byte boundary.
		if (m_BitOffset != 0) {
			buffer[writeBytePosition] |= (byte)(value << m_BitOffset);
			int min = Mathf.Min(8 - m_BitOffset, bitCount);
			writePosition += min;
			value >>= min;
			bitCount -= min;
		}
		while (bitCount >= 8) {
			buffer[writeBytePosition] = (byte)(value);
			writePosition += 8;
			value >>= 8;
			bitCount -= 8;
		}
		if (bitCount > 0) {
			buffer[writeBytePosition] = (byte)(value);
			writePosition += bitCount;
		}
	}

	public void WriteBits(byte[] bytes, int bitCount) {
		if (bitCount > capacity) {
			Grow();
		}
		int byteOffset = 0;
		while (bitCount != 0) {
			// Each source byte supplies up to 8 bits, so when bitCount is not a multiple of 8 the
			// last byte gives only its low bits.
			int bitcount = bitCount <= 8 ? bitCount : 8;
			WriteBits(bytes[byteOffset], bitcount);
			bitCount -= bitcount;
			byteOffset++;
		}
	}

	public void Write(bool value) {
		WriteBits(value ? 1u : 0u, 1);
	}
	public void Write(byte value) {
		WriteBits(value, 8);
	}
	public void Write(short value) {
		WriteBits((uint)value, 16);
	}
	public void Write(int value) {
		WriteBits((uint)value, 32);
	}
	public void Write(uint value) {
		WriteBits(value, 32);
	}
	public void Write(float value) {
		WriteBits(BitConverter.GetBytes(value), 32);
	}
	public void Write(Vector3 value) {
		Write(value.x);
		Write(value.y);
		Write(value.z);
	}

	public void WriteAngle(float angle, int bitCount) {
		uint num = (1u << bitCount) - 1u;
		angle = MathExtensions.WrapAngleDegreesUnsigned(angle);
		// Scales the wrapped angle onto 0..num. With bitCount 8, num is 255, so 90 becomes 63.75
		// and is truncated to 63.
		angle = angle / 360f * num;
		WriteBits((uint)angle, bitCount);
	}
	public void WritePackedUnsignedFloat(float value, float scale, int bitCount) {
		float num = (1 << bitCount) - 1;
		value *= scale;
		// Only the upper bound is clamped. With scale 10 and bitCount 8, 30 becomes 300 and is
		// stored as 255.
		if (value > num) {
			value = num;
		}
		WriteBits((uint)value, bitCount);
	}

	public void WritePackedSignedFloat(float value, float scale, int bitCount) {
		// num is the largest magnitude that fits beside the sign, and adding it makes the stored
		// value non-negative. With bitCount 10, num is 511, so 1.5 at scale 100 becomes 150 and is
		// stored as 661.
		int num = (1 << bitCount - 1) - 1;
		int num2 = (int)(value * scale);
		num2 = Mathf.Clamp(num2, -num, num);
		num2 += num;
		WriteBits((uint)num2, bitCount);
	}

	public void WritePackedVector3(Vector3 vector, float scale, int bitCount) {
		WritePackedSignedFloat(vector.x, scale, bitCount);
		WritePackedSignedFloat(vector.y, scale, bitCount);
		WritePackedSignedFloat(vector.z, scale, bitCount);
	}
	public void WritePackedEulers(Vector3 eulers, int bitCount) {
		WriteAngle(eulers.x, bitCount);
		WriteAngle(eulers.y, bitCount);
		WriteAngle(eulers.z, bitCount);
	}

	public uint ReadBits(int bitCount) {
		if (bitCount > 32) {
			throw new ArgumentException(bitCount + " > " + 32);
		}
		if (bitCount > remaining) {
			throw new ArgumentException(bitCount + " > " + remaining);
		}
		uint maxValue = uint.MaxValue;
		if (bitCount < 32) {
			maxValue = (1u << bitCount) - 1u;
		}
		uint num = 0u;
		int num2 = 0;
		int m_BitOffset = readPosition & 7;
		if (m_BitOffset != 0) {
			// Starts with the unread high bits of the current byte, and num2 shifts each later
			// byte above the bits already gathered.
			num = (uint)buffer[readBytePosition] >> m_BitOffset;
			int num3 = Mathf.Min(8 - m_BitOffset, bitCount);
			readPosition += num3;
			bitCount -= num3;
			num2 += num3;
		}
		while (bitCount >= 8) {
			num |= (uint)buffer[readBytePosition] << num2;
			readPosition += 8;
			bitCount -= 8;
			num2 += 8;
		}
		if (bitCount > 0) {
			num |= (uint)buffer[readBytePosition] << num2;
			readPosition += bitCount;
		}
		return (bitCount != 32) ? (num & maxValue) : num;
	}

	public byte[] ReadBitsToArray(int bitCount) {
		return BitConverter.GetBytes(ReadBits(bitCount));
	}

	public bool ReadBool() {
		return ReadBits(1) == 1u;
	}
	public byte ReadByte() {
		return (byte)ReadBits(8);
	}
	public short ReadShort() {
		// The cast keeps the low 16 bits, which restores the sign that Write(short) stored.
		return (short)ReadBits(16);
	}
	public int ReadInt() {
		return (int)ReadBits(32);
	}
	public uint ReadUint() {
		return ReadBits(32);
	}
	public float ReadFloat() {
		return BitConverter.ToSingle(ReadBitsToArray(32), 0);
	}
	/// <summary>
	/// The argument is unused and only selects this overload. The floats are read as x, y, z,
	/// matching the order Write(Vector3) uses.
	/// </summary>
	public Vector3 Read(Vector3 ignored) {
		return new Vector3 {
			x = ReadFloat(),
			y = ReadFloat(),
			z = ReadFloat()
		};
	}

	public float ReadAngle(int bitCount) {
		uint num = (1u << bitCount) - 1u;
		uint num2 = ReadBits(bitCount);
		// Reverses WriteAngle. At bitCount 8, 63 of 255 gives about 88.94 degrees before the
		// signed wrap.
		float num3 = num2 * 360f;
		return MathExtensions.WrapAngleDegreesSigned(num3 / num);
	}

	public float ReadPackedUnsignedFloat(float scale, int bitCount) {
		float num = ReadBits(bitCount);
		return num / scale;
	}

	public float ReadPackedSignedFloat(float scale, int bitCount) {
		int num = (1 << bitCount - 1) - 1;
		float num2 = ReadBits(bitCount);
		// Removes the bias added by WritePackedSignedFloat: 661 minus 511 is 150, which at scale
		// 100 gives 1.5.
		num2 -= num;
		return num2 / scale;
	}

	public Vector3 ReadPackedVector3(float scale, int bitCount) {
		float x = ReadPackedSignedFloat(scale, bitCount);
		float y = ReadPackedSignedFloat(scale, bitCount);
		float z = ReadPackedSignedFloat(scale, bitCount);
		return new Vector3(x, y, z);
	}
	public Vector3 ReadPackedEulers(int bitCount) {
		float x = ReadAngle(bitCount);
		float y = ReadAngle(bitCount);
		float z = ReadAngle(bitCount);
		return new Vector3(x, y, z);
	}
}
