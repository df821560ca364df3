/*
 * Parses a compact setup header into the tables the decoder reads for every packet. Byte 0 is the
 * channel count; all later fields come from one bit reader in a fixed order: two block-size
 * exponents, codebooks, time values, floors, residues, mappings and modes. Each parser must
 * consume exactly its own bits for the next to line up. For both block sizes it also precomputes
 * the trigonometric and bit-reversal tables ClipDecoder's inverse MDCT reads.
 */
using Vorbis;
using System  ;
using UnityEngine;
using uLobby  ;
using velvimex     ;  // for Codebook
using Object = UnityEngine.Object;
public class VorbisHeader
{
    /// Parse and hold header.
    /// https://www.xiph.org/vorbis/doc/Vorbis_I_spec.html
    public VorbisHeader(byte[] header)
    {
        channels = header[0];
        Vorbis.BitArray bitUnpacker = new Vorbis.BitArray(header, 1, header.Length);
        // Each block size is 2 raised to a 4-bit exponent; e.g. 8 gives 256.
        blocksize0 = (1 << bitUnpacker.ReadBits(4));
        blocksize1 = (1 << bitUnpacker.ReadBits(4));

        float a, b, c;

        for (int i=0;  i<2;  ++i) {
            int n = (i == 0 ? blocksize0 : blocksize1);
            int n2 = n >> 1;
            int n4 = n >> 2;
            int n8 = n >> 3;

            var A = new float[n2];
            // A holds n/4 cos/-sin pairs of angle 4jπ/n, read by the butterfly stages.
            for (int j=0;  j<n4;  ++j) {
                a = 4*j*Mathf.PI/n;
                A[2*j    ] = Mathf.Cos(a);
                A[2*j + 1] = -Mathf.Sin(a);
            }

            var B = new float[n2];
            // B holds n/4 cos/sin pairs of (2j+1)π/(2n), used by the last rotation.
            for (int j = 0;  j<n4;  ++j) {
                b = ((2 * j) + 1) * Mathf.PI/(2*n);
                B[2*j    ] = Mathf.Cos(b);
                B[2*j + 1] = Mathf.Sin(b);
            }

            var C = new float[n4];
            // C holds n/8 cos/-sin pairs of (4j+2)π/n.
            for (int j = 0;  j<n8;  ++j) {
                c = (4*j+2)*Mathf.PI/n;
                C[2*j    ] = Mathf.Cos(c);
                C[2*j + 1] = -Mathf.Sin(c);
            }

            var bitrev = new int[n8];
            // Each of the n/8 group indices is bit-reversed over the width BitsRequired gives for
            // n8-1.
            int l = MathExtensions.BitsRequired((uint)(n8-1));
            for (uint j=0;  j<n8;  ++j)
                bitrev[j] = (int)MathExtensions.BitReverse(j, l);

            if (i != 0) {
                A1 = A;
                B1 = B;
                C1 = C;
                bitrev1 = bitrev;
            } else {
                A0 = A;
                B0 = B;
                C0 = C;
                bitrev0 = bitrev;
            }
        }

        // Counts are stored minus one, so a zero field still means one entry.
        int codebookCount = 1 + bitUnpacker.ReadBits(8);
        this.codebook = new Codebook[codebookCount];
        for (int i = 0; i < codebookCount; i++)
            this.codebook[i] = new Codebook(bitUnpacker);

        // Time values are only checked: each must be zero and none is kept.
        int timeValue1 = 1 + bitUnpacker.ReadBits(6);
        for (int i = 0; i < timeValue1; i++) {
            int timeValue = bitUnpacker.ReadBits(16);
            if (timeValue != 0) throw new Exception("timeValue " + timeValue);
        }

        int floorCount = 1 + bitUnpacker.ReadBits(6);
        this.floor = new Floor[floorCount];
        for (int i = 0;  i < floorCount;  ++i)
            this.floor[i] = new Floor(bitUnpacker);

        int residueCount = 1 + bitUnpacker.ReadBits(6);
        residue = new VorbisResidue[residueCount];
        for (int i = 0;  i < residueCount;  ++i)
            residue[i] = new VorbisResidue(bitUnpacker);

        int mappingCount = 1 + bitUnpacker.ReadBits(6);
        mapping = new VorbisMapping[mappingCount];
        for (int i = 0;  i < mappingCount;  ++i)
            mapping[i] = new VorbisMapping(channels, bitUnpacker);

        int modeCount = 1 + bitUnpacker.ReadBits(6);
        this.modeBlockflag = new bool[modeCount];
        this.modeMapping = new int[modeCount];
        for (int i=0;  i<modeCount;  ++i)
        {
            // Per mode: a block flag (long when set), window and transform types that must be
            // zero, and a mapping index.
            this.modeBlockflag[i] = !(bitUnpacker.ReadBit() == 0);
            int windowType = bitUnpacker.ReadBits(16);
            if (windowType != 0) throw new Exception("windowType " + windowType);
            int transformType = bitUnpacker.ReadBits(16);
            if (transformType != 0) throw new Exception("transformType " + transformType);
            this.modeMapping[i] = bitUnpacker.ReadBits(8);
        }
    }

    internal int channels;
    internal int blocksize0, blocksize1;
    internal Codebook[] codebook;
    internal Floor[] floor;
    internal VorbisResidue[] residue;
    internal VorbisMapping[] mapping;
    internal bool[] modeBlockflag;
    internal int[] modeMapping;
    internal float[] A0, B0, C0;
    internal float[] A1, B1, C1;
    internal int[] bitrev0, bitrev1;
}
