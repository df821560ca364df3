/*
 * Reads one channel mapping from the setup bit stream: the submap count, coupled channel pairs,
 * the submap each channel uses, and each submap's floor and residue numbers. ClipDecoder groups
 * channels by mux and undoes coupling with magnitude and angle.
 */
using Vorbis;
using System;
using uLobby;

namespace velvimex
{
class VorbisMapping
{
    internal int submaps;
    internal int couplingSteps;
    internal int[] magnitude;
    internal int[] angle   ;
    internal int[] mux;
    internal int[] submapFloor    ;
    internal int[] submapResidue  ;

    internal VorbisMapping(int channels, BitArray readBits)
    {
        int mapping = readBits.ReadBits(16);
        if (mapping != 0) throw new Exception("mapping " + mapping);

        // One flag bit; when set, a 4-bit count plus one follows, otherwise there is one submap.
        submaps = readBits.ReadBit() != 0 ? readBits.ReadBits(4) + 1 : 1;

        if (readBits.ReadBit() != 0)
        {
            this.couplingSteps = readBits.ReadBits(8) + 1;
            this.magnitude = new int[this.couplingSteps];
            this.angle     = new int[this.couplingSteps];
            for (int i = 0;  i<this.couplingSteps;  ++i)
            {
                // Channel indices use just enough bits for channels-1.
                this.magnitude[i] = readBits.ReadBits(MathExtensions.BitsRequired((uint)(channels - 1)));
                this.angle    [i] = readBits.ReadBits(MathExtensions.BitsRequired((uint)(channels - 1)));
            }
        }
        else
        {
            this.couplingSteps = 0;
        }

        int reserved = readBits.ReadBits(2);
        if (reserved != 0) throw new Exception();

        this.mux = new int[channels];

        // With a single submap, mux stays all zero and every channel goes to submap 0.
        if (this.submaps > 1)
            for (int n=0; n < channels; ++n)
                this.mux[n] = readBits.ReadBits(4);

        this.submapFloor   = new int[this.submaps];
        this.submapResidue = new int[this.submaps];

        for (int j=0;  j < this.submaps;  ++j)
        {
            // An 8-bit field that must be zero precedes each submap's floor and residue numbers.
            if (readBits.ReadBits(8) != 0) throw new Exception();
            this.submapFloor[j] = readBits.ReadBits(8);
            this.submapResidue[j] = readBits.ReadBits(8);
        }
    }
}  // class VorbisMapping
}  // namespace velvimex
