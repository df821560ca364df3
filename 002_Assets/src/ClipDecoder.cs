/*
 * Turns a block of packed Vorbis audio packets into raw 8- or 16-bit PCM sample bytes in a
 * caller's buffer. The constructor reads a 5-byte prefix giving the output byte count and sample
 * width. ToWav then calls DecodeAudioPacket until that many bytes are written. Each
 * DecodeAudioPacket call frames one laced packet and decodes floors and residues through the
 * header's Floor and VorbisResidue objects. It then undoes channel coupling, runs an inverse MDCT
 * and window per channel, and overlap-adds with the previous packet's saved samples, so state
 * carries from one call to the next.
 */
using System  ;
using UnityEngine;
using uLobby  ;
using velvimex     ;  // for Floor

public class ClipDecoder
{
    public ClipDecoder(VorbisHeader theHeader, byte[] data)
    {
        header = theHeader;
        this.data = data;

        // The first 32 bits give the decoded byte count and the next 8 bits the bytes per sample.
        bitUnpacker.SetBytePosition(data, 0, data.Length);
        lengthInBytes = bitUnpacker.ReadBits(32);
        bytesPerSample = bitUnpacker.ReadBits(8);

        // Those 32+8 bits fill the first 5 bytes, so the first packet's lacing bytes start at
        // offset 5.
        nextPacketPos = 5;

        // Each per-channel buffer is sized for the long block so either block size fits;
        // lastPacketPCM and vector trade places after every packet.
        lastPacketPCM = new float[theHeader.channels][];
        for (int j=0; j<theHeader.channels; ++j) lastPacketPCM[j] = new float[theHeader.blocksize1];

        vector              = new float[theHeader.channels][];
        for (int j=0;j<theHeader.channels; ++j) vector             [j] = new float[theHeader.blocksize1];
        // Only the outer array is created here: DecodeAudioPacket fills its slots with references
        // into vector for the channels of one submap.
        residueVectorMap    = new float[theHeader.channels][];
        // blocksize1/2 frames is the most one packet can emit, since output per packet is
        // (previous + current block size) >> 2.
        outputBuffer        = new float[theHeader.channels][];
        for (int j=0;j<theHeader.channels; ++j) outputBuffer       [j] = new float[theHeader.blocksize1 / 2];
    }

    /// <summary>
    /// Decode and serialize all packets in "data" to WAV. Return how many bytes are now in WAV.
    /// </summary>
    /// <param name="wav">Destination byte buffer</param>
    /// <param name="dst">Position of dest buffer.</param>
    /// <returns>Dst after adding wav</returns>
    public int ToWav(byte[] wav, int dst)
    {
        int channels = header.channels;
        // Zero marks that no packet has been decoded yet, so the first packet yields no frames and
        // only primes the overlap.
        lastPacketN = 0;

        int bytesPerOutputFrame = channels * bytesPerSample;
        // The end is fixed by the length prefix, not by the packet count; decoding stops once this
        // many bytes are written.
        int dstEnd              = dst + lengthInBytes        ;

        while (dst < dstEnd)
        {
            int numNewOutputFrames = DecodeAudioPacket();
            // A packet may produce more frames than the declared length still allows; the excess
            // frames are dropped.
            int framesSpaceLeft = (dstEnd - dst) / bytesPerOutputFrame;
            if (numNewOutputFrames > framesSpaceLeft) numNewOutputFrames = framesSpaceLeft;

            float[] l = outputBuffer[0], r;

            if (bytesPerSample == 1) {
                if (channels == 1) {
                    for (int i=0;  i<numNewOutputFrames; ++i) {
                        // Maps -1..1 onto 0..256 around 128, rounding by adding 0.5 before the
                        // integer cast; e.g. 0.5 gives 192.5, stored as 192.
                        int val = (int)(128.5f + l[i]*128);
                        // Out-of-range values are clamped: for a negative val, ~val is
                        // non-negative and >>31 gives 0; above 255, ~val is negative and >>31
                        // gives -1, stored as byte 255. E.g. a sample of 1.0 gives 256 and stores
                        // 255.
                        if ((val & ~0xFF) != 0) {
                            val = (~val)>>31;
                        }
                        wav[dst++] = (byte)(val);
                    }
                } else if (channels == 2) {
                    r = outputBuffer[1];
                    // Frames are interleaved left then right, one byte per sample.
                    for (int i=0;  i<numNewOutputFrames; ++i) {
                        int val;
                        val = (int)(128.5f + l[i]*128);
                        if ((val & ~0xFF) != 0) {
                            val = (~val)>>31;
                        }
                        wav[dst++] = (byte)(val);

                        val = (int)(128.5f + r[i]*128);
                        if ((val & ~0xFF) != 0) {
                            val = (~val)>>31;
                        }
                        wav[dst++] = (byte)(val);
                    }
                } else {
                    throw new NotImplementedException("channels " + channels);
                }
            }
            else if (bytesPerSample == 2) {
                if (channels == 1) {
                    for (int i=0;  i<numNewOutputFrames; ++i) {
                        int val;
                        // An offset value 0..65535 is built and clamped as above, then written
                        // little-endian with 128 subtracted from the high byte, giving signed
                        // 16-bit. E.g. 0.0 gives 32768, bytes 0x00, 0x00; a clamped -1 gives 0xFF,
                        // 0x7F, i.e. 32767.
                        val = (int)(32768.5f + l[i]*32768);
                        if ((val & ~0xFFFF) != 0) {
                            val = (~val)>>31;
                        }
                        wav[dst++] = (byte)(val             );
                        wav[dst++] = (byte)((val >> 8) - 128);
                    }
                } else if (channels == 2) {
                    r = outputBuffer[1];
                    for (int i=0;  i<numNewOutputFrames; ++i) {
                        int val;
                        val = (int)(32768.5f + l[i]*32768);
                        if ((val & ~0xFFFF) != 0) {
                            val = (~val)>>31;
                        }
                        // Left sample first, then right, two bytes each, so one stereo frame takes
                        // four bytes.
                        wav[dst++] = (byte)(val             );
                        wav[dst++] = (byte)((val >> 8) - 128);

                        val = (int)(32768.5f + r[i]*32768);
                        if ((val & ~0xFFFF) != 0) {
                            val = (~val)>>31;
                        }
                        wav[dst++] = (byte)(val             );
                        wav[dst++] = (byte)((val >> 8) - 128);
                    }
                } else {
                    throw new NotImplementedException("channels " + channels);
                }
            }
            else {
                throw new NotImplementedException("bytesPerSample " + bytesPerSample);
            }
        }

        lastPacketPCM = null;  // free memory

        // The output must exactly fill the declared length and the last packet must end exactly at
        // the end of data; otherwise a plain Exception is thrown.
        if (dst != dstEnd) throw new Exception();
        if (nextPacketPos != data.Length) throw new Exception();
        return dstEnd;
    }

    /// Decode the next packet in "data" and return number of samples per channel.
    private int DecodeAudioPacket()
    {
        // Packet size is laced: length bytes are summed until one is below 255. E.g. bytes 255, 16
        // give a 271-byte body starting right after those two bytes.
        int packetLength = 0;
        int packetStart = nextPacketPos;
        while (true) {
            int length = data[packetStart++];
            packetLength += length;
            if (length < 0xFF)
                break;
        }
        nextPacketPos = packetStart + packetLength;
        // The bit reader is bounded to this packet's body; CheckAllUsed is called on it once
        // decoding ends.
        bitUnpacker.SetBytePosition(data, packetStart, nextPacketPos);

        // Header stuff
        if (bitUnpacker.ReadBit() != 0) throw new Exception("type");   // packet type
        // The mode index is read with the width BitsRequired gives for the highest mode number;
        // the mode picks the block size and, through modeMapping, the mapping.
        int mode = bitUnpacker.ReadBits(MathExtensions.BitsRequired((uint)(header.modeMapping.Length - 1)));
        bool blockflag = header.modeBlockflag[mode];
        int blocksize0 = header.blocksize0;
        int blocksize;
        if (blockflag) {
            blocksize = header.blocksize1;
        } else {
            blocksize = blocksize0;
        }
        bool previouswindowflag = false;
        bool nextwindowflag = false;

        // Only long blocks carry the two neighbour flags; short blocks keep both false, which
        // selects full half-block slopes below.
        if (blockflag) {
            previouswindowflag = !(0 == bitUnpacker.ReadBit());
            nextwindowflag = !(0 == bitUnpacker.ReadBit());
        }

        int inputBegin, inputEnd, inputN;

        int halfBlocksize = blocksize / 2;
        // A long block whose previous block was short narrows its rising slope to the short
        // block's width, centred on blocksize/4. E.g. blocksize 2048, blocksize0 256: inputBegin
        // 448, inputEnd 576, inputN 128.
        if (blockflag && !previouswindowflag) {
            inputBegin = blocksize / 4 - blocksize0 / 4;
            inputEnd = blocksize / 4 + blocksize0 / 4;
            inputN = blocksize0 / 2;
        }
        else {
            inputBegin = 0;
            inputEnd = halfBlocksize;
            inputN = blocksize / 2;
        }
        int outputBegin, outputEnd, outputN;

        // The falling slope is narrowed the same way around 3*blocksize/4 when the next block is
        // short; with 2048 and 256 it spans 1472..1600.
        if (blockflag && !nextwindowflag) {
            outputBegin = blocksize - blocksize / 4 - blocksize0 / 4;
            outputEnd = blocksize - blocksize / 4 + blocksize0 / 4;
            outputN = blocksize0 / 2;
        }
        else {
            outputBegin = halfBlocksize;
            outputEnd = blocksize;
            outputN = blocksize / 2;
        }

        int channels = header.channels;

        // Floor state is kept per channel across packets and the array only grows when more
        // channels are needed.
        if (floorStates == null || floorStates.Length < channels) {
            Array.Resize(ref floorStates, channels);
        }

        var submap = header.mapping[header.modeMapping[mode]];

        // Bit j set means channel j's floor reported nothing this packet, so its residue is not
        // decoded.
        int noResidueBits = 0;
        for (int j = 0; j < channels; j++)
        {
            int submapNumber = submap.mux[j];
            int floorConfigNumber = submap.submapFloor[submapNumber];
            var floorConfig = header.floor[floorConfigNumber];
            if (!floorConfig.PacketDecode(header, bitUnpacker, ref floorStates[j]))
                noResidueBits |= (1 << (j & 31));
        }

        // Kept because coupling can clear bits: a channel re-enabled only for coupling must still
        // skip floor synthesis later.
        var noResidueBitsBeforeCoupling = noResidueBits;

        // For each coupled pair, if either channel has a floor, both bits are cleared, since
        // inverse coupling needs both vectors decoded.
        for (int j = 0; j < submap.couplingSteps; j++)
        {
            int m = 1 << submap.magnitude[j];
            int a = 1 << submap.angle    [j];
            if ((noResidueBits & (m|a)) != (m|a))
            {
                noResidueBits &= ~(m|a);
            }
        }

        // Residue is decoded per submap over the channels whose mux entry matches, packed in
        // channel order into residueVectorMap; ch renumbers the no-residue bits by position in
        // that submap. E.g. channels 0 and 2 in submap 1, with channel 2 empty, give ch = 2.
        for (int i=0;  i<submap.submaps; ++i)
        {
            int ch = 0;
            int chInSubmap = 0;
            for (int j=0;  j<channels; ++j)
            {
                if (submap.mux[j] == i)
                {
                    residueVectorMap[chInSubmap] = vector[j];
                    ch |= ((noResidueBits >> (j & 31)) & 1) << (chInSubmap & 31);
                    ++chInSubmap;
                }
            }
            var residueConfig = header.residue[submap.submapResidue[i]];
            // Only the first half of each vector holds spectrum, so the residue length passed is
            // blocksize/2.
            residueConfig.PacketDecode(header, bitUnpacker, chInSubmap, residueVectorMap, blocksize >> 1, ch);
        }

        // Inverse coupling runs the steps in reverse order, rebuilding each magnitude/angle pair
        // in place. E.g. magnitude 3, angle 1 gives 3 and 2; magnitude 3, angle -1 gives 2 and 3.
        for (int j = submap.couplingSteps-1;  j >= 0;  --j)
        {
            var magnitudeVector = vector[submap.magnitude[j]];
            var      angleVector = vector[submap.angle    [j]];
            for (int i=0;  i<blocksize;  ++i)
            {
                float magnitude = magnitudeVector[i];
                float      angle =      angleVector[i];
                float newM, newA;
                if (magnitude > 0)
                {
                    if (angle > 0)
                    {
                        newM = magnitude;
                        newA = magnitude - angle;
                    }
                    else
                    {
                        newA = magnitude;
                        newM = magnitude + angle;
                    }
                }
                else
                {
                    if (angle > 0)
                    {
                        newM = magnitude;
                        newA = magnitude + angle;
                    }
                    else
                    {
                        newA = magnitude;
                        newM = magnitude - angle;
                    }
                }
                magnitudeVector[i] = newM;
                     angleVector[i] = newA;
            }
        }

        // finish decoding the subpackets
        for (int i=0;  i<channels; ++i)
        {
            // residueVector is "vector"
            float[] residueVector = vector[i];
            // A channel still flagged has no spectrum: the transform and window are skipped, and
            // the overlap-add below ignores its samples through the same bit.
            if ((noResidueBits & (1 << i)) != 0) {
                for (int j=blocksize / 2;  j<blocksize;  ++j)
                    residueVector[j] = 0;
            }
            else
            {
                // SynthMul runs only for channels whose floor was decoded, not for those enabled
                // solely by coupling.
                if ((noResidueBitsBeforeCoupling & (1 << i)) == 0)
                {
                    var submapNumber = submap.mux[i];
                    int floorConfigNumber = submap.submapFloor[submapNumber];
                    var floorConfig = header.floor[floorConfigNumber];
                    floorConfig.SynthMul(ref floorStates[i], residueVector, blocksize >> 1);
                }

                int n, n4, n8;

                // inverse MDCT
                n = blocksize;
                n4 = n >> 2;
                n8 = n >> 3;

                // The n/2 coefficients are halved, then mirrored with negation into the upper half
                // so the stages below work in place on n values.
                for (int j=0;  j<(n >> 1);  ++j)
                    residueVector[j] *= 0.5f;

                for (int j=(n >> 1);  j<n;  ++j)
                    residueVector[j] = -residueVector[n - j - 1];

                // Twiddle and bit-reversal tables for this block size are the ones VorbisHeader
                // precomputed.
                var A = (blockflag ? header.A1 : header.A0);
                var B = (blockflag ? header.B1 : header.B0);
                var C = (blockflag ? header.C1 : header.C0);
                var bitrev = (blockflag ? header.bitrev1 : header.bitrev0);

                // First butterfly stage: pairs taken from both ends are rotated by consecutive
                // cos/sin pairs of A.
                for (int j=0;  j<n4;  ++j)
                {
                    float r1 = residueVector[4*j + 0] - residueVector[n - 4*j - 1];
                    float r2 = residueVector[4*j + 2] - residueVector[n - 4*j - 3];
                    float Aj = A[2 * j];
                    float Bj = A[2 * j + 1];
                    residueVector[n - 4 * j - 1] = r1 * Aj - r2 * Bj;
                    residueVector[n - 4 * j - 3] = r1 * Bj + r2 * Aj;
                }

                // Second stage: sums stay in the upper half while the differences are rotated by A
                // entries read from its end backwards.
                for (int j=0;  j<n8;  ++j)
                {
                    float i3 = residueVector[n / 2 + 3 + 4*j];
                    float i2 = residueVector[n / 2 + 1 + 4*j];
                    float i1 = residueVector[4*j + 3];
                    float i0 = residueVector[4*j + 1];
                    residueVector[n / 2 + 3 + 4*j] = i3 + i1;
                    residueVector[n / 2 + 1 + 4*j] = i2 + i0;
                    float A0 = A[n / 2 - 4 - 4*j];
                    float A1 = A[n / 2 - 3 - 4*j];
                    residueVector[4*j + 3] = (i3 - i1) * A0 - (i2 - i0) * A1;
                    residueVector[4*j + 1] = (i2 - i0) * A0 + (i3 - i1) * A1;
                }

                // Remaining butterfly stages: each stage halves the span k0 and doubles the
                // twiddle stride k1 into A.
                int bits = MathExtensions.BitsRequired((uint)(n - 1));
                for (int l=0;  l < bits - 3;  ++l)
                {
                    int k0 = n >> (l + 2);
                    int k1 = 8 << l;

                    for (int r=0;  r<(2 << l);  ++r)
                    {
                        int x1 = n - k0*2*r;
                        int x2 = n - k0*(2*r + 1);

                        for (int s=0; s<(n >> (l + 4)); ++s)
                        {
                            int x1prime = x1 -   4*s - 1;
                            int x2prime = x2 -   4*s - 1;
                            float R1 = residueVector[x1prime    ],   r1 = residueVector[x1prime - 2];
                            float R2 = residueVector[x2prime    ],   r2 = residueVector[x2prime - 2];
                            residueVector[x1prime    ] =   R1 +   R2;
                            residueVector[x1prime - 2] =   r1 +   r2;
                            float A1r = A[s*k1    ];
                            float A2r = A[s*k1 + 1];
                            residueVector[x2prime    ] = (R1 - R2) * A1r - (r1 - r2) * A2r;
                            residueVector[x2prime - 2] = (r1 - r2) * A1r + (R1 - R2) * A2r;
                        }
                    }
                }

                // Bit-reversal reorder of 8-value groups, swapping only the odd slots; j < k swaps
                // each pair once, and the first and last groups are left out.
                for (int j=1;  j<n8-1;  ++j)
                {
                    int k = bitrev[j];
                    if (j < k)
                    {
                        int p1 = 8*j;
                        int p2 = 8*k;
                        float tmp;
                        tmp = residueVector[p1 + 1]; residueVector[p1 + 1] = residueVector[p2 + 1]; residueVector[p2 + 1] = tmp;
                        tmp = residueVector[p1 + 3]; residueVector[p1 + 3] = residueVector[p2 + 3]; residueVector[p2 + 3] = tmp;
                        tmp = residueVector[p1 + 5]; residueVector[p1 + 5] = residueVector[p2 + 5]; residueVector[p2 + 5] = tmp;
                        tmp = residueVector[p1 + 7]; residueVector[p1 + 7] = residueVector[p2 + 7]; residueVector[p2 + 7] = tmp;
                    }
                }

                // The odd-slot results are compacted into the first half, then scattered back into
                // the upper half from its end downwards.
                for (int j=0;  j<(n >> 1);  ++j)
                    residueVector[j] = residueVector[2*j + 1];

                for (int j=0;  j<n8;  ++j)
                {
                    residueVector[n - 1 - 2*j           ] = residueVector[4*j + 0];
                    residueVector[n - 2 - 2*j           ] = residueVector[4*j + 1];
                    residueVector[n - n4 - 1 - 2*j      ] = residueVector[4*j + 2];
                    residueVector[n - n4 - 2 - 2*j      ] = residueVector[4*j + 3];
                }

                // Rotation by C combines mirrored pairs of the upper half; the 0.5 factors rescale
                // each sum.
                for (int j=0;  j<n8;  ++j)
                {
                    float re = C[2*j + 0];
                    float im = C[2*j + 1];

                    float tmpr = residueVector[n/2 + 2*j    ];
                    float tmpi = residueVector[n/2 + 2*j + 1];
                    float t2r  = residueVector[n   - 2 - 2*j];
                    float t2i  = residueVector[n   - 1 - 2*j];
                    float twr = im*(tmpr - t2r) + re * (tmpi + t2i);

                    residueVector[n/2 + 2*j    ] = 0.5f*(tmpr + t2r + twr);
                    residueVector[n   - 2 - 2*j] = 0.5f*(tmpr + t2r - twr);

                    twr = im*(tmpi + t2i) - re * (tmpr - t2r);

                    residueVector[n/2 + 2*j + 1] = 0.5f*(tmpi - t2i + twr);
                    residueVector[n   - 1 - 2*j] = 0.5f*(-tmpi + t2i + twr);
                }

                // Rotation by B writes n/2 time samples into the first half, filling from both
                // ends.
                for (int j=0;  j<n4;  ++j)
                {
                    residueVector[j] = residueVector[2*j + (n >> 1)] * B[2*j] + residueVector[2*j+1 + (n >> 1)] * B[2*j + 1];
                    residueVector[(n >> 1) - 1 - j] = residueVector[2*j + (n >> 1)] * B[2*j + 1] - residueVector[2*j+1 + (n >> 1)] * B[2*j];
                }

                // These four copies unfold the n/2 values into the full n-sample block with the
                // sign symmetry of the inverse MDCT; the order matters because each step reads
                // what the previous one wrote.
                for (int j=0;  j<n4;  ++j)
                {
                    residueVector[n-n4+j] = -residueVector[j];
                }
                for (int j=0;  j<n4;  ++j)
                {
                    residueVector[j] = residueVector[n4 + j];
                }
                for (int j=0;  j<n4;  ++j)
                {
                    residueVector[n4+j] = -residueVector[n4-j-1];
                }
                for (int j=0;  j<n4;  ++j)
                {
                    residueVector[(n >> 1) + j] = residueVector[n - j - 1];
                }

                // Rising slope sin(π/2·sin²(π/2·(t+0.5)/N)) over inputBegin..inputEnd; samples up
                // to the block centre keep weight 1, and those before inputBegin are never read by
                // the overlap-add.
                for (int j=inputBegin;  j < inputEnd;  ++j)
                {
                    float x = UnityEngine.Mathf.Sin(((j - inputBegin + .5f) / inputN) * 0.5f * UnityEngine.Mathf.PI);
                    residueVector[j] *= UnityEngine.Mathf.Sin(                                     0.5f * UnityEngine.Mathf.PI * x*x );
                }

                // The π/2 phase turns the inner sine into a cosine, so weights fall from near 1 to
                // near 0 across outputBegin..outputEnd.
                for (int j=outputBegin;  j<outputEnd;  ++j)
                {
                    float x = UnityEngine.Mathf.Sin(((j - outputBegin + .5f) / outputN) * 0.5f * UnityEngine.Mathf.PI + UnityEngine.Mathf.PI/2.0f);
                    residueVector[j] *= UnityEngine.Mathf.Sin(                                      0.5f * UnityEngine.Mathf.PI * x*x);
                }
            }
        }

        int outputUsed;
        // Output per packet spans the previous block's second half overlapping this block's first
        // half: a quarter of each block size. E.g. two 256 blocks give 128 frames; 2048 then 256
        // give 576.
        if (lastPacketN == 0)
            outputUsed = 0;
        else
        {
            outputUsed = (lastPacketN + blocksize) >> 2;  // outputUsed = previous(N)+current(N)>>2
            for (int i = 0; i < channels; i++)
            {
                float[] lastPacketPcmVector = lastPacketPCM[i];
                float[] outputBufferChannel = outputBuffer[i];
                // Cleared first so a channel with no residue in either packet yields silence.
                Array.Clear(outputBufferChannel, 0, outputUsed);

                // Copies lastPacketEnd samples of the previous block, starting at its centre.
                if ((lastPacketNoResidueBits & (1 << i)) == 0)
                {
                    for (int j = 0; j < lastPacketEnd; j++)
                    {
                        int outputIndex = (lastPacketN >> 1) + j;
                        outputBufferChannel[j] = lastPacketPcmVector[outputIndex];
                    }
                }

                if ((noResidueBits & (1 << i)) == 0)
                {
                    var residueVector = vector[i];
                    for (int j = inputBegin;  j < blocksize/2;  ++j)
                    {
                        // Places this block's centre at outputUsed. E.g. 2048 then 256: the offset
                        // is 448 + j for j from 0, so samples land on 448..575, where the previous
                        // block's falling slope (1472..1600) was copied.
                        int outputOffset = (outputUsed - blocksize / 2) + j;
                        outputBufferChannel[outputOffset] += residueVector[j];
                    }
                }
            }
        }

        // Swapping keeps this packet's samples for the next call without copying; the old buffers
        // become scratch for the next decode.
        var swap = lastPacketPCM;
        lastPacketPCM = vector;
        vector = swap;

        lastPacketN = blocksize;
        // Samples from the block centre to the end of its falling slope; e.g. 2048 with a short
        // next block gives 1600 - 1024 = 576.
        lastPacketEnd = outputEnd - (blocksize >> 1);
        lastPacketNoResidueBits = noResidueBits;

        bitUnpacker.CheckAllUsed();

        return outputUsed;
    }

    VorbisHeader header;
    /// <summary>
    /// Decoded byte count from the prefix; ToWav writes exactly this many.
    /// </summary>
    int lengthInBytes;
    int bytesPerSample;
    byte[] data;
    /// <summary>
    /// Byte offset in data of the next packet's first lacing byte.
    /// </summary>
    int nextPacketPos;
    Floor.STATE[] floorStates;
    float[][] lastPacketPCM;
    Vorbis.BitArray bitUnpacker = new Vorbis.BitArray();
    /// <summary>
    /// Previous block size (0 before the first packet), tail length and no-residue mask, all read
    /// by the overlap-add.
    /// </summary>
    int lastPacketN, lastPacketEnd, lastPacketNoResidueBits;
    float[][] vector;
    float[][] residueVectorMap;
    float[][] outputBuffer;
}
