/// <summary>
/// Utilities to support the CRC32 hash calculation.
/// </summary>
public static class Crc32Extensions
{
    /// <summary>
    /// Holds one precomputed remainder per byte value, so the main loop does one lookup per byte
    /// instead of eight shift-and-reduce steps.
    /// </summary>
    private static uint[] table = new uint[256];

    /// <summary>
    /// Initialize the table with CRC32 polynomial table.
    /// </summary>
    static Crc32Extensions() {
        // Compute the CRC32 polynomial
        for (uint i = 0; i < 256; i++) {
            // Start with the dividend
            var dividend = i;
            // For each of the 8 bits of the dividend
            for (var j = 0; j < 8; j++) {
                // If there's a remainder, need to reduce it
                if ((dividend & 1) != 0) {
                    dividend = dividend >> 1;  // Shift the dividend
                    dividend ^= 0xEDB88320;    // Reduce by the reversed CRC32 standard polynomial 0x04C11DB7
                } else {
                    dividend = dividend >> 1;  // Shift the dividend - no reduction
                }
            }
            
            table[i] = dividend;
        }
    }
    
    /// <summary> Calculates the CRC32 of the data from the start index to the end </summary>
    public static int CalculateCrc32(this byte[] data, int start = 0) {
        // Here start is an index. For a 10-byte array with start 3, bytes 3 to 9 are hashed from a
        // fresh hash of 0.
        return CalculateCrc32Incremental(data, 0, start, data.Length - start);
    }

    /// <summary>
    /// Calculates the CRC32 of 'length' elements from the start index of the data array.
    /// </summary>
    /// <param name="data">The data to take the CRC32 of.</param>
    /// <param name="start">The index to begin calculation at.</param>
    /// <param name="length">The number of elements to include.</param>
    public static int CalculateCrc32(this byte[] data, int start, int length) {
        return CalculateCrc32Incremental(data, 0, start, length);
    }

    /// <summary> Calculates the CRC32 of the data from the start index to the end, continuing from a starting hash </summary>
    /// <param name="data">The data to take the CRC32 of.</param>
    public static int CalculateCrc32Incremental(this byte[] data, int start, int start2 = 0) {
        // Here start is the previous hash and start2 is the index to begin at.
        return CalculateCrc32Incremental(data, start, start2, data.Length - start2);
    }

    /// <summary> 
    /// Iteratively calculates the CRC32 hash of data, using a starting hash.
    /// <param name="data">The data to take the CRC32 hash of.</param>
    /// <param name="start">The hash to continue from.</param>
    /// <param name="start2">The index to begin calculation at.</param>
    /// <param name="length">The number of elements to include.</param>
    /// </summary>
    public static int CalculateCrc32Incremental(this byte[] data, int start, int start2, int length) {
        // The incoming hash is inverted to undo the final inversion of an earlier call. Passing a
        // previous result therefore continues it as if both ranges were one buffer, and a start of
        // 0 gives the standard initial value 0xFFFFFFFF.
        uint crc32 = (uint) ~start;
        // There is no range check, so an end beyond the array throws IndexOutOfRangeException on
        // access.
        int end = start2 + length;

        for (var i = start2; i < end; i++) {
            // Grab XOR the index of the byte at i, with the CRC32 hash thus far, swapping the byte order
            // This XOR is the "long division" at work, the remainder stays, the 'quotient' is discarted
            crc32 = (crc32 >> 8) ^ table[(crc32 & 0xFF) ^ data[i]];
        }

        // The result is returned as a signed int and may be negative. For example, the ASCII bytes
        // "123456789" hash to 0xCBF43926, which is -873187034.
        return (int) ~crc32;
    }
    
    /// <summary> Calculates the CRC32 of the data from the start index to the end, but ignoring any Windows vs. Mac/Linux line ending differences </summary>
    public static int CalculateCrc32IgnoringLineEndingDifferences(this byte[] data, int start = 0) {
        // Same as CalculateCrc32, except that CR LF, a lone CR and a lone LF all hash alike.
        return CalculateCrc32IncrementalIgnoringLineEndingDifferences(data, 0, start, data.Length - start);
    }

    /// <summary>
    /// Calculates the CRC32 of 'length' elements from the start index of the data array, but ignoring any Windows vs. Mac/Linux line ending differences.
    /// </summary>
    /// <param name="data">The data to take the CRC32 of.</param>
    /// <param name="start">The index to begin calculation at.</param>
    /// <param name="length">The number of elements to include.</param>
    public static int CalculateCrc32IgnoringLineEndingDifferences(this byte[] data, int start, int length) {
        return CalculateCrc32IncrementalIgnoringLineEndingDifferences(data, 0, start, length);
    }

    /// <summary> Calculates the CRC32 of the data from the start index to the end, continuing from a starting hash, but ignoring any Windows vs. Mac/Linux line ending differences </summary>
    /// <param name="data">The data to take the CRC32 of.</param>
    public static int CalculateCrc32IncrementalIgnoringLineEndingDifferences(this byte[] data, int start, int start2 = 0) {
        return CalculateCrc32IncrementalIgnoringLineEndingDifferences(data, start, start2, data.Length - start2);
    }

    /// <summary> 
    /// Iteratively calculates the CRC32 hash of data, using a starting hash, ignoring any Windows vs. Mac/Linux line ending differences.
    /// <param name="data">The data to take the CRC32 hash of.</param>
    /// <param name="start">The hash to continue from.</param>
    /// <param name="start2">The index to begin calculation at.</param>
    /// <param name="length">The number of elements to include.</param>
    /// </summary>
    public static int CalculateCrc32IncrementalIgnoringLineEndingDifferences(this byte[] data, int start, int start2, int length) {
        uint crc32 = (uint) ~start;
        int end = start2 + length;

        // "a\r\nb", "a\rb" and "a\nb" give the same checksum.
        for (var i = start2; i < end; i++) {
            int b = data[i];

            // A 'CR' (0xD) is hashed as a 'LF' (0xA)
            if (b == 0xD) {
                b = 0xA;
                
                // A 'CR' directly followed by a 'LF' counts as a single 'LF'
                if (i + 1 < end && data[i + 1] == 0xA) {
                    // Only bytes inside the range are looked at. A CR that ends one incremental
                    // chunk followed by an LF that starts the next hashes as two LFs.
                    i ++;
                }
            }

            // Grab XOR the index of the byte at i, with the CRC32 hash thus far, swapping the byte order
            crc32 = (crc32 >> 8) ^ table[(crc32 & 0xFF) ^ b];
        }

        return (int) ~crc32;
    }
}
