/*
 * Reads bits least-significant-first from a byte range of an array, tracking a byte and bit cursor
 * against an exclusive end index. Single bits or multi-bit values can be pulled in any mix, and
 * CheckAllUsed confirms the range was consumed exactly.
 */
using System;

namespace Vorbis
{
    class BitArray
    {
        private byte[] bitArray;
        int bytePos, bitPos, byteEnd;

        internal BitArray() {}

        internal BitArray(byte[] array, int byteStart, int byteEnd)
        {
            SetBytePosition(array, byteStart, byteEnd);
        }

        internal void SetBytePosition(byte[] array, int byteStart, int byteEnd)
        {
            this.bitArray = array;
            this.bytePos = byteStart;
            this.bitPos = 0;
            this.byteEnd = byteEnd;
        }

        /// <summary>
        /// Bit 0 of a byte is read first; after bit 7 the cursor moves to the next byte.
        /// </summary>
        internal int ReadBit()
        {
            if (bytePos >= byteEnd) throw new Exception();

            int result = (bitArray[bytePos] >> bitPos) & 0x01;

            bitPos++;
            bytePos += (bitPos >> 3);
            bitPos &= 0x07;

            return result;
        }

        /// <summary>
        /// Reads up to 32 bits, low bits first: with bitPos 6, ReadBits(5) takes 2 bits from the
        /// current byte, then 3 from the next, shifted up by 2.
        /// </summary>
        internal int ReadBits(int numBits)
        {
            int result = 0;
            int power = 0;
            while (numBits >= 8 - bitPos)
            {
                if (bytePos >= byteEnd) throw new Exception();

                int rbits = 8 - bitPos;
                int mask = (1 << rbits) - 1;
                result += ((bitArray[bytePos] >> (bitPos & 0x1f)) & mask) << (power & 0x1f);
                bitPos = 0;
                bytePos++;

                power += rbits;
                numBits -= rbits;
            }

            if (numBits > 0)
            {
                if (bytePos >= byteEnd) throw new Exception();

                int mask = (1 << numBits) - 1;
                result += ((bitArray[bytePos] >> (bitPos & 0x1f)) & mask) << (power & 0x1f);
                bitPos += numBits;
            }

            return result;
        }

        /// <summary>
        /// Skips any partly read byte, then throws unless the cursor sits exactly at the end.
        /// </summary>
        internal void CheckAllUsed()
        {
            if (bitPos > 0)
            {
                bytePos++;
                bitPos = 0;
            }
            if (bytePos != byteEnd) throw new Exception();
        }
    }
}
