/*
 * Stores a fixed-length bit sequence in one serializable byte array: bit i is bit i&7 of byte
 * i>>3, and bits 5-7 of the last byte count the unused bits, so the length serializes with the
 * data. The code keeps unused bits zero and the metadata intact, which the byte-wise And, Or, Xor,
 * Equals, GetHashCode, CountSet and CopyTo paths rely on. FixInvalidState repairs deserialized
 * bytes that break this.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class SBitArray : IEnumerable, ICollection, ICloneable
{
	/// <summary>
	/// A non-empty array spends three bits on metadata, so len bits take (len+10)&gt;&gt;3 bytes
	/// and only the low five bits (0x1f) of the last byte hold values. Example: len 10 takes 2
	/// bytes with metadata (-3-10)&amp;7 = 3, and Length gives 16-3-3 = 10.
	/// </summary>
	private const int BITS_OVERHEAD = 3;
	private const int METADATA_POS = 5;

	[SerializeField]
	byte[] d;

	private SBitArray() { d = EmptyArray<byte>.Array; }

	public SBitArray(BitArray bits)
	{
		int len = bits.Length;
		if(len == 0)
			d = EmptyArray<byte>.Array;
		else
		{
			d = new byte[(len+BITS_OVERHEAD+7)>>3];
			bits.CopyTo(d, 0);
			// Clears any copied bits past len in the last partial byte, so unused bits start at
			// zero.
			if((len&7) != 0)
				d[len>>3] &= (byte)((1 << (len&7)) - 1);
			// This ORs into the copied bytes. The top three bits are still zero here because any
			// copied bits past len were cleared just above.
			d[d.Length-1] |= (byte)((((-BITS_OVERHEAD-len)&7)) << METADATA_POS);
		}
	}

	public SBitArray(SBitArray other)
	{
		d = (byte[])other.d.Clone();
	}

	public SBitArray(bool[] values) : this(values.Length)
	{
		for(int i = values.Length, j=0; j < i; j++)
			this[j] = values[j];
	}

	/// <summary>
	/// 8n bits give metadata 5 and n+1 bytes, so the extra last byte is 0xa0: metadata only, no
	/// value bits.
	/// </summary>
	public SBitArray(byte[] bytes) : this(bytes.Length << 3)
	{
		Array.Copy(bytes, d, bytes.Length);
	}

	public SBitArray(int length)
	{
		if(length == 0)
			d = EmptyArray<byte>.Array;
		else
		{
			d = new byte[(length+BITS_OVERHEAD+7)>>3];
			d[d.Length-1] = (byte)(((-BITS_OVERHEAD-length)&7) << METADATA_POS);
		}
	}

	public SBitArray(int[] values) : this(values.Length << 5)
	{
		int i = values.Length;
		int d_index = 0;
		for(int j=0; j<i; j++)
		{
			int ad=values[j];
			d[d_index++]=(byte)ad;
			d[d_index++]=(byte)(ad>>8);
			d[d_index++]=(byte)(ad>>16);
			d[d_index++]=(byte)(ad>>24);
		}
	}

	/// <summary>
	/// The last two bytes form a 13-bit window (8 + 5 value bits) whose top metadata bits are
	/// unused, so 0x1fff&gt;&gt;metadata and 0x1f&gt;&gt;metadata mask the used bits; metadata 6 or
	/// 7 therefore reaches into the previous byte. Example: length 10 sets 0xff and 0x03.
	/// </summary>
	public SBitArray(int length, bool defaultValue) : this(length)
	{
		if(defaultValue && length > 0)
		{
			int len = d.Length-1;
			int metadata = d[len] >> METADATA_POS;
			if(len > 0)
			{
				--len;
				for(int j=0; j<len; ++j)
					d[j] = 0xff;
				d[len] = (byte)(0x1fff >> metadata);
				++len;
			}
			d[len] |= (byte)(0x1f >> metadata);
		}
	}

	public bool this[int index]
	{
		get
		{
			int len = Length;
			// The uint cast turns a negative index into a huge value, so one compare rejects both
			// ends.
			if((uint)index >= (uint)len)
				throw new IndexOutOfRangeException("index " + index + " is not within length " + len);
			return (d[index>>3] & (1 << (index&7))) != 0;
		}
		set
		{
			int len = Length;
			if((uint)index >= (uint)len)
				throw new IndexOutOfRangeException("index " + index + " is not within length " + len);
			if(value) d[index>>3] |= (byte)((1 << (index&7)));
			else d[index>>3] &= (byte)~((1 << (index&7)));
		}
	}

	public bool Get(int index)
	{
		int len = Length;
		if((uint)index >= (uint)len)
			throw new IndexOutOfRangeException("index " + index + " is not within length " + len);
		return (d[index>>3] & (1 << (index&7))) != 0;
	}

	public void Set(int index, bool value)
	{
		int len = Length;
		if((uint)index >= (uint)len)
			throw new IndexOutOfRangeException("index " + index + " is not within length " + len);
		if(value) d[index>>3] |= (byte)((1 << (index&7)));
		else d[index>>3] &= (byte)~((1 << (index&7)));
	}

	/// <summary>
	/// Writes value bits only; metadata never reaches the destination.
	/// </summary>
	public void CopyTo(Array array, int offset)
	{
		if(array is bool[])
		{
			int len = Length;
			uint end = (uint)(offset + len);
			var bits = (bool[])array;
			var dest_len = bits.Length;
			if(offset < 0 || end > dest_len)
				throw new ArgumentException("Overrun - index=" + offset + ", this.length=" + len + ", end=" + end + ", array.length=" + dest_len);
			for(int i=0; i<len; i++)
				bits[offset+i] = this[i];
			return;
		}
		if(array is byte[])
		{
			int len = Length;
			int len_bytes = (len+7)>>3;
			uint end = (uint)(offset + len_bytes);
			var bytes = (byte[])array;
			var dest_len = bytes.Length;
			if(offset < 0 || end > dest_len)
				throw new ArgumentException("Overrun - index=" + offset + ", this.lengthInBytes=" + len_bytes + ", end=" + end + ", array.length=" + dest_len);
			if(len_bytes > 0)
			{
				// The last copied byte is the metadata byte exactly when metadata is 4 or less:
				// length 10 copies 2 of 2 bytes and masks, while length 8 copies 1 of 2.
				if(len_bytes == d.Length)
				{
					--len_bytes;
					Array.Copy(d, 0, bytes, offset, len_bytes);
					bytes[offset+len_bytes] = (byte)(d[len_bytes] & 0x1f);
				}
				else
					Array.Copy(d, 0, bytes, offset, len_bytes);
			}
			return;
		}
		/* else */
		if(array is int[])
		{
			int len = Length;
			int len_ints = (len+31)>>5;
			uint end = (uint)(offset + len_ints);
			var screwed_up_ints = (int[])array;
			var dest_len = screwed_up_ints.Length;
			if(offset < 0 || end > dest_len)
				throw new ArgumentException("Overrun - index=" + offset + ", this.lengthInInts=" + len_ints + ", end=" + end + ", array.length=" + dest_len);
			if(len_ints > 0)
			{
				// Every int but the last takes four whole bytes; the last gathers the rest plus
				// the low five bits of the last byte. When the shift reaches 32, the &31 wraps it
				// to 0, but the bits ORed at that point are unused ones, held at zero.
				--len_ints;
				int d_index = 0;
				for(int j=0; j<len_ints; j++)
				{
					int ad=d[d_index++];
					ad |= (d[d_index++] << 8);
					ad |= (d[d_index++] << 16);
					ad |= (d[d_index++] << 24);
					screwed_up_ints[offset+j]=ad;
				}
				int tail=0, shift=0;
				int el=d.Length-1;
				while(d_index<el)
				{
					tail |= d[d_index++] << (shift&31);
					shift+=8;
				}
				tail |= ((d[el]&0x1f) << (shift&31));
				screwed_up_ints[offset+len_ints]=tail;
			}
			return;
		}
		/* else */
		throw new ArgumentException("Only supported array types for CopyTo on BitArrays " +
			"are Boolean[], Int32[] and Byte[].");
	}

	/// <summary>
	/// Uses the same window masks as the (length, true) constructor; clearing leaves the last
	/// byte's metadata in place.
	/// </summary>
	public void SetAll(bool value)
	{
		int len = d.Length;
		if(len > 0)
		{
			--len;
			int metadata = d[len] >> METADATA_POS;
			if(value)
			{
				if(len > 0)
				{
					--len;
					for(int j=0 ; j<len; ++j)
						d[j] = 0xff;
					d[len] = (byte)(0x1fff >> metadata);
					++len;
				}
				d[len] |= (byte)(0x1f >> metadata);
			}
			else
			{
				Array.Clear(d, 0, len);
				d[len] &= (byte)~(0x1f >> metadata);
			}
		}
	}

	public int Length
	{
		get
		{
			int L = d.Length;
			if(L == 0)
				return 0;
			return (L<<3) - BITS_OVERHEAD - (d[L-1]>>METADATA_POS&7);
		}

		// Strips the old metadata so those bits become zero value bits, resizes with zero-filled
		// new bytes, writes the new unused count and masks off bits now past the end.
		set
		{
			if(value <= 0)
			{
				if(value == 0)
					d = EmptyArray<byte>.Array;
				else
					throw new ArgumentException("Negative length " + value);
			}
			else
			{
				int oldByteLength = d.Length;
				if(oldByteLength > 0)
					d[oldByteLength-1] &= 0x1f; // remove old metadata
				int byteLength = (value + BITS_OVERHEAD + 7) >> 3;
				Array.Resize(ref d, byteLength);
				int shift = (-BITS_OVERHEAD - value) & 7;
				--byteLength;
				d[byteLength] = (byte)((d[byteLength] & (31 >> shift)) | (shift<<5)); // write new shift amount
				// Only metadata 6 or 7, which always comes with two or more bytes, puts unused
				// bits in the previous byte. Example: shrinking to 6 bits keeps 0x3f of byte 0.
				if(shift > 5)
					d[byteLength-1] &= (byte)(0x1fff >> shift); // mask off newly exposed bits
			}
		}
	}

	public IEnumerator GetEnumerator()
	{
		return new Enumerator(this);
	}

	/// <summary>
	/// Starts before the first bit; Current goes through the indexer, so it throws until MoveNext
	/// has returned true.
	/// </summary>
	private class Enumerator : IEnumerator
	{
		internal Enumerator(SBitArray array)
		{
			this.array=array;
		}

		public object Current
		{
			get { return array[pos]; }
		}

		public bool MoveNext()
		{
			if(pos < array.Length)
			{
				++pos;
				if(pos < array.Length)
					return true;
			}
			return false;
		}

		public void Reset()
		{
			pos=-1;
		}

		private SBitArray array;
		private int pos=-1;
	}

	public SBitArray And(BitArray value)
	{
		int len=Length;
		int value_len=value.Length;
		if(value_len!=len)
			throw new ArgumentException("this.length " + len + " != value.length " + value_len);
		for(int j=0 ; j < len; j++)
			this[j]&=value[j];
		return this;
	}

	/// <summary>
	/// Equal lengths mean identical metadata, which x&amp;x and x|x leave as is, so whole bytes are
	/// combined.
	/// </summary>
	public SBitArray And(SBitArray value)
	{
		int len=Length;
		int value_len=value.Length;
		if(value_len!=len)
			throw new ArgumentException("this.length " + len + " != value.length " + value_len);
		int j = d.Length;
		for(int i=0 ; i < j; i++)
			d[i]&=value.d[i];
		return this;
	}

	public SBitArray Or(BitArray value)
	{
		int len=Length;
		int value_len=value.Length;
		if(value_len!=len)
			throw new ArgumentException("this.length " + len + " != value.length " + value_len);
		for(int j=0 ; j < len; j++)
			this[j]|=value[j];
		return this;
	}

	public SBitArray Or(SBitArray value)
	{
		int len=Length;
		int value_len=value.Length;
		if(value_len!=len)
			throw new ArgumentException("this.length " + len + " != value.length " + value_len);
		int j = d.Length;
		for(int i=0 ; i < j; i++)
			d[i]|=value.d[i];
		return this;
	}

	public SBitArray Xor(BitArray value)
	{
		int len=Length;
		int value_len=value.Length;
		if(value_len!=len)
			throw new ArgumentException("this.length " + len + " != value.length " + value_len);
		for(int j=0 ; j < len; j++)
			this[j]^=value[j];
		return this;
	}

	/// <summary>
	/// XOR of equal metadata would zero it, so the last byte takes only the other's low five bits.
	/// </summary>
	public SBitArray Xor(SBitArray value)
	{
		int len=Length;
		int value_len=value.Length;
		if(value_len!=len)
			throw new ArgumentException("this.length " + len + " != value.length " + value_len);
		int j = d.Length;
		if(j > 0)
		{
			--j;
			for(int i=0 ; i < j; i++)
				d[i]^=value.d[i];
			d[j] = (byte)(d[j] ^ (value.d[j]&0x1f));
		}
		return this;
	}

	/// <summary>
	/// Flips only used bits through the window masks, leaving unused bits zero and metadata intact.
	/// </summary>
	public SBitArray Not()
	{
		int j = d.Length;
		if(j > 0)
		{
			--j;
			int metadata = d[j] >> METADATA_POS;
			if(j > 0)
			{
				--j;
				for(int i=0 ; i < j; i++)
					d[i] = (byte)~d[i];
				d[j] ^= (byte)(0x1fff >> metadata);
				++j;
			}
			d[j] ^= (byte)(0x1f >> metadata);
		}
		return this;
	}

	public bool Equals(BitArray other)
	{
		int len = Length;
		if(other.Length != len)
			return false;
		for(int j=0 ; j < len; j++)
			if(this[j] != other[j])
				return false;
		return true;
	}

	public bool Equals(SBitArray other)
	{
		return ArrayHelpers.ArrayEquals(d, other.d);
	}

	public override bool Equals(object obj)
	{
		SBitArray sba = obj as SBitArray;
		if(sba != null)
			return ArrayHelpers.ArrayEquals(d, sba.d);
		BitArray ba = obj as BitArray;
		if(ba != null)
			return Equals(ba);
		return false;
	}

	/// <summary>
	/// Starts from the byte count and folds each byte in as 31*h + b.
	/// </summary>
	public override int GetHashCode()
	{
		int len = d.Length;
		int result = len;
		for(int i=0 ; i < len; i++)
			result = 31 * result + d[i];
		return result;
	}

	public int Count { get { return Length; } }

	public bool IsReadOnly { get { return false; } }

	public bool IsSynchronized { get { return false; } }

	public object SyncRoot { get { return this; } }

	public object Clone()
	{
		return new SBitArray(this);
	}

	/// <summary>
	/// Reads the 13-bit window of the last two bytes, whose top metadata bits must be zero. On a
	/// bad state it logs against o, makes every stored bit visible by appending 0xa0 (metadata 5,
	/// no value bits) and returns true; otherwise it returns false.
	/// </summary>
	public bool FixInvalidState(string name, UnityEngine.Object o)
	{
		int d_Length = d.Length;
		if(d_Length > 0)
		{
			--d_Length;
			int metadata = d[d_Length] >> METADATA_POS;
			int lastnonmask = (d[d_Length] & 0x1f) << 8;
			if(d_Length > 0)
				lastnonmask |= d[d_Length-1];
			else if(metadata >= 5)
			{
				// A lone byte cannot have 5 or more unused bits: metadata 5 means length 0, and
				// more means a negative length. It becomes d[0] plus 0xa0, an 8-bit array.
				Debug.LogError((metadata==5 ? "BitArray \"" + name + "\" had nonstandard zero-length encoding.\n" :
					"BitArray \"" + name + "\" had " + metadata + " inaccessible bits but" +
					" only " + 5 + " bits in total.\n") +
					"Please review and fix in the Inspector. The array has been" +
					" lengthened and all the metadata bits are now visible as" +
					" part of the value.", o);
				d = new byte[]{ d[0], 0xa0 };
				return true;
			}
			// Keeps just the top metadata bits of the window; for one byte with metadata 4, these
			// are bits 1-4 of d[0].
			lastnonmask >>= 13 - metadata;
			if(lastnonmask != 0)
			{
				string msg = Convert.ToString(lastnonmask, 2);
				msg = new String('0', metadata - msg.Length) + msg;
				Debug.LogError("BitArray \"" + name +
					"\" had its inaccessible bit(s) set to " + msg + " - it/they should be 0.\nPlease review and fix in the Inspector. The array has been" +
					" lengthened and all the metadata bits are now visible as" +
					" part of the value.", o);
				d_Length = d.Length;
				Array.Resize(ref d, d_Length + 1);
				d[d_Length] = 0xa0;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when some bit equals value; an empty array gives false.
	/// </summary>
	public bool Any(bool value)
	{
		return !All(!value);
	}

	public bool All(bool value)
	{
		int count=Length;
		if(count == 0)
			return true;
		// Compares whole bytes, then only the low count&7 bits of the next byte, so metadata is
		// never read. Example: count 10 masks d[1] with 3.
		int byteCount = count>>3;
		byte a2 = value?(byte)0xff:(byte)0;
		for(int j=0; j<byteCount ; j++)
			if(d[j] != a2)
				return false;
		int mask = 0xff>>(8-(count&7));
		return (d[byteCount]&mask) == (a2&mask);
	}

	/// <summary>
	/// SWAR population count: pairs, nibbles and bytes are summed in place, and multiplying by
	/// 0x01010101 adds the four byte counts into the top byte. The last byte contributes only its
	/// low five bits; unused bits add nothing because they are kept zero.
	/// </summary>
	public int CountSet()
	{
		int res = 0;
		int d_byteLength=d.Length;
		if(d_byteLength>0)
		{
			--d_byteLength;
			int bits4aligned=d_byteLength&~3;
			for(int i=0; i<bits4aligned;) // work on 4 bytes at a time
			{
				int ad=d[i++];
				ad|=d[i++]<<8;
				ad|=d[i++]<<16;
				ad|=d[i++]<<24;
				ad-=(ad>>1)&0x55555555;
				ad=(ad&0x33333333)+((ad>>2)&0x33333333);
				ad=(ad+(ad>>4))&0x0f0f0f0f;
				ad=(ad*0x01010101)>>24;
				res+=ad;
			}
			int tail=0, shift=0;
			while(bits4aligned<d_byteLength)
			{
				tail|=d[bits4aligned++]<<(shift&31);
				shift+=8;
			}
			tail|=((d[d_byteLength]&0x1f)<<(shift&31));
			tail-=(tail>>1)&0x55555555;
			tail=(tail&0x33333333)+((tail>>2)&0x33333333);
			tail=(tail+(tail>>4))&0x0f0f0f0f;
			tail=(tail*0x01010101)>>24;
			res+=tail;
		}
		return res;
	}
}
