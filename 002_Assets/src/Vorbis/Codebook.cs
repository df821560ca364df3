/*
 * Parses one Vorbis-style codebook from a bit stream and decodes entries from packet data. The
 * constructor reads codeword lengths, builds a prefix-code tree in PrepareHuffman, then optionally
 * builds a value vector for each entry from quantized multiplicands. DecodeScalar walks that tree
 * one bit at a time to get an entry number, and DecodeVQ maps that number to its vector. The
 * constructor's reads follow the stream layout in order, so its steps cannot be reordered.
 */
using System;
using UnityEngine;

namespace Vorbis
{
    class Codebook
    {
        /// <summary>
        /// Length of every vector DecodeVQ returns.
        /// </summary>
        internal int numDimensions;

        private int numEntries;

        private int[] codewordLength;
        private int[] multiplicands;
        private float[][] valueVector;

        /// <summary>
        /// Flattened binary tree: at node p, a 0 bit moves to p + 1 and a 1 bit jumps to
        /// codewordMap[p]; negative values are leaves holding ~entry.
        /// </summary>
        private int[] codewordMap;

        internal Codebook(BitArray bitReader)
        {
            int id = bitReader.ReadBits(24);
            // The 24-bit sync value must match exactly, otherwise parsing stops with an exception.
            if (id != 0x564342) throw new Exception();

            numDimensions = bitReader.ReadBits(16);
            numEntries = bitReader.ReadBits(24);

            codewordLength = new int[numEntries];
            Boolean orderedCodewordLength = bitReader.ReadBit() != 0;

            // In ordered mode, lengths rise by one per run, and each run's count is read with a
            // bit width based on the entries still left. Starting length 3 with counts 2 and 1
            // gives lengths 3, 3, 4.
            if (orderedCodewordLength)
            {
                int i = 0;
                int length = bitReader.ReadBits(5) + 1;
                while (i < numEntries)
                {
                    int num = bitReader.ReadBits(MathExtensions.BitsRequired((uint)(numEntries - i)));
                    for (int j = 0; j < num; j++)
                    {
                        codewordLength[i++] = length;
                    }
                    length++;
                }
            }
            else
            {
                // Sparse mode prefixes each entry with a flag; a 0 flag gives length 0, meaning
                // the entry gets no codeword and cannot be decoded.
                Boolean sparse = bitReader.ReadBit() != 0;
                for (int i = 0; i < numEntries; i++)
                {
                    if (sparse && bitReader.ReadBit() == 0)
                    {
                        codewordLength[i] = 0;
                    }
                    else
                    {
                        codewordLength[i] = bitReader.ReadBits(5) + 1;
                    }
                }
            }

            // Must come after the length loop, since it reads codewordLength.
            PrepareHuffman();

            // Type 0 builds no vectors; type 1 shares a small grid of multiplicands across
            // dimensions; any other type reads one multiplicand per entry and dimension.
            int lookupType = bitReader.ReadBits(4);
            if (lookupType > 0)
            {
                float minimumValue = Float32Unpack(bitReader.ReadBits(32));
                float deltaValue = Float32Unpack(bitReader.ReadBits(32));
                int valueBits = bitReader.ReadBits(4) + 1;
                Boolean sequenceP = bitReader.ReadBit() != 0;

                int lookupValues;
                if (lookupType == 1)
                {
                    // For 100 entries in 2 dimensions this gives 10 values per dimension.
                    lookupValues = Lookup1Values(numEntries, numDimensions);
                }
                else
                {
                    lookupValues = numEntries * numDimensions;
                }

                multiplicands = new int[lookupValues];
                for (int i = 0; i < lookupValues; i++)
                {
                    multiplicands[i] = bitReader.ReadBits(valueBits);
                }

                valueVector = new float[numEntries][];
                for (int i = 0; i < numEntries; i++)
                {
                    valueVector[i] = new float[numDimensions];
                }

                if (lookupType == 1)
                {
                    for (int lookupOffset = 0; lookupOffset < numEntries; lookupOffset++)
                    {
                        float last = 0.0f;
                        int indexDivisor = 1;

                        for (int j = 0; j < numDimensions; j++)
                        {
                            // Treats the entry number as digits in base lookupValues: with 10
                            // values, entry 37 uses multiplicand 7 for dimension 0 and
                            // multiplicand 3 for dimension 1.
                            int multiplicandOffset = (lookupOffset / indexDivisor) % lookupValues;
                            float value = (multiplicands[multiplicandOffset] * deltaValue) + minimumValue + last;
                            valueVector[lookupOffset][j] = value;
                            // With sequenceP set, each value adds the previous one, so the vector
                            // is cumulative.
                            if (sequenceP)
                            {
                                last = value;
                            }
                            indexDivisor *= lookupValues;
                        }
                    }
                }
                else
                {
                    for (int lookupOffset = 0; lookupOffset < numEntries; lookupOffset++)
                    {
                        float last = 0.0f;
                        int multiplicandOffset = lookupOffset * numDimensions;

                        for (int j = 0; j < numDimensions; j++)
                        {
                            float value = (multiplicands[multiplicandOffset] * deltaValue) + minimumValue + last;
                            valueVector[lookupOffset][j] = value;
                            if (sequenceP)
                            {
                                last = value;
                            }
                            multiplicandOffset++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unpacks a 32-bit field into a sign at bit 31, an exponent in bits 21 to 30 and a
        /// mantissa in the low 21 bits, giving plus or minus the mantissa times 2 to the power of
        /// the exponent minus 788. Exponent 788 with mantissa 3 yields 3.0.
        /// </summary>
        private static float Float32Unpack(int val)
        {
            int mantissa = val & 0x1fffff;
            int sign = val & unchecked((int)0x80000000);
            int exponent = (val & 0x7fe00000) >> 21;
            if (sign != 0)
            {
                mantissa = -mantissa;
            }

            return (float) (mantissa * Math.Pow(2.0, exponent - 788));
        }

        /// <summary>
        /// Returns the largest r whose power dimensions does not exceed entries. For 100 entries
        /// and 2 dimensions, the float root gives 10, plus 1 makes 11; 121 exceeds 100, so it drops
        /// to 10.
        /// </summary>
        private static int Lookup1Values(int entries, int dimensions)
        {
            int result = (int) Mathf.Pow(entries, 1f / dimensions) + 1;
            while (MathExtensions.IntPow(result, dimensions) > entries)
            {
                result--;
            }
            return result;
        }

        /// <summary>
        /// Assigns codewords to entries in index order, left-aligned in 32-bit ints with the first
        /// bit at bit 31, then builds codewordMap from them. last[len] holds the next free codeword
        /// of each length. Lengths 1, 2, 2 give codewords 0, 10 and 11.
        /// </summary>
        private void PrepareHuffman()
        {
            int[] codeword = new int[numEntries];
            int[] last = new int[33];
            for (int i = 0; i < numEntries; i++)
            {
                int len = codewordLength[i];
                if (len == 0)
                {
                    continue;
                }
                uint test = 0x80000000 >> (len - 1);
                int current = last[len];
                codeword[i] = current;
                int next;

                if ((current & test) != 0)
                {
                    // last one used is a terminal link, need to split a node
                    next = last[len - 1];
                }
                else
                {
                    // leaf -> node
                    next = current | (int) test;
                    // Shorter lengths whose next free code equals this one are advanced past it;
                    // the first whose own bit is already set takes the next free code of length j
                    // - 1, and the walk stops.
                    for (int j = len - 1; j >= 1; j--)
                    {
                        int newTest = (int) (0x80000000 >> (j - 1));
                        int match = last[j];
                        if (match != current)
                        {
                            break;
                        }
                        if ((match & newTest) != 0)
                        {
                            last[j] = last[j - 1];
                            break;
                        }
                        else
                        {
                            last[j] |= newTest;
                        }
                    }
                }
                last[len] = next;
                // Longer lengths that were waiting on the same code now continue from next.
                for (int j = len + 1; j <= 32; j++)
                {
                    int match = last[j];
                    if (match == current)
                    {
                        last[j] = next;
                    }
                }
            }
            // Starts with 8 slots and doubles as paths need more; index 0 is the root, which no
            // jump targets, so 0 can mark an unset jump.
            codewordMap = new int[8];
            int codewordCount = 0;
            for (int i = 0; i < numEntries; i++)
            {
                int len = codewordLength[i];
                if (len == 0)
                {
                    continue;
                }
                int key = codeword[i];
                int p = 0;
                for (int j = 0; j < len; j++)
                {
                    uint test = 0x80000000 >> j;
                    if ((key & test) != 0)
                    {
                        // A 1 branch seen for the first time gets the next unused node index,
                        // codewordCount.
                        if (codewordMap[p] == 0)
                        {
                            codewordMap[p] = codewordCount;
                        }
                        p = codewordMap[p];
                    }
                    else
                    {
                        p++;
                    }
                    // Resize our array if necessary.
                    if (p >= codewordMap.Length)
                    {
                        int[] newMap = new int[codewordMap.Length * 2];
                        for (int k = 0; k < codewordMap.Length; k++)
                        {
                            newMap[k] = codewordMap[k];
                        }
                        codewordMap = newMap;
                    }
                }
                // Leaves store ~i, so entry 0 becomes -1 and stays distinct from an unset 0 and
                // from node indices. With codes 0, 10 and 11 the map ends as map[0]=2, map[1]=~0,
                // map[2]=4, map[3]=~1, map[4]=~2.
                codewordMap[p] = ~i;
                // Keeps codewordCount one past the highest index used so far.
                if (p >= codewordCount)
                {
                    codewordCount = p + 1;
                }
            }
        }

        /// <summary>
        /// Reads bits until it reaches a leaf: in the example above, stream bits 1 then 0 follow
        /// map[0] to node 2, step to node 3 and return entry 1. Running out of bits makes ReadBit
        /// throw.
        /// </summary>
        internal int DecodeScalar(BitArray data)
        {
            int p = 0;
            while (codewordMap[p] >= 0)
            {
                p = (data.ReadBit() != 0) ? codewordMap[p] : (p + 1);
            }
            return ~codewordMap[p];
        }

        /// <summary>
        /// Relies on valueVector, which exists only when the codebook's lookup type is nonzero.
        /// </summary>
        internal float[] DecodeVQ(BitArray bitReader)
        {
            int scalar = DecodeScalar(bitReader);
            return valueVector[scalar];
        }
    }
}
