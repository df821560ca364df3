/*
 * Holds one residue configuration and decodes residue vectors from a packet. The constructor reads
 * the type, the begin..end range, partition size, classification count and classbook, then a
 * cascade mask and book table per classification. PacketDecode zeroes each vector's first half,
 * then runs eight passes over the partitions in range. Pass 0 also reads classwords with the
 * classbook, and every pass adds vector-quantized values from the book its classification names
 * for that pass. Type 0 interleaves values within a partition and type 1 writes them in order,
 * both per channel; any other type spreads one interleaved vector over all channels.
 */
using Vorbis;
using System      ;
using uLobby      ;
using Object = UnityEngine.Object;
namespace velvimex
{

class VorbisResidue
{
    private int type, begin, end;
    private int partitionSize, classifications;
    private int classbook;
    private int[] books; // all ints indexed by classification, or -1

    internal VorbisResidue(BitArray readBits)
    {
        this.type  = readBits.ReadBits(16);
        this.begin = readBits.ReadBits(24);
        this.end   = readBits.ReadBits(24);
        this.partitionSize   = readBits.ReadBits(24) + 1;
        this.classifications = readBits.ReadBits(6) + 1;
        this.classbook = readBits.ReadBits(8);

        var cascade = new int[this.classifications];
        bool hasHighBits;
        int lowBits;

        for (int j = 0; j < this.classifications; ++j)
        {
            int highBits = 0;
            lowBits = readBits.ReadBits(3);
            hasHighBits = !(readBits.ReadBit() == 0);
            if (hasHighBits)
            {
                highBits = readBits.ReadBits(5);
            }
            // The cascade is 3 low bits plus optional 5 high bits; bit p set means pass p has a
            // book. E.g. low bits 5 with no high bits mark passes 0 and 2.
            cascade[j] = highBits << 3 | lowBits;
        }

        this.books = new int[this.classifications * 8];
        for (int u = 0;  u < this.classifications * 8;  u++)
        {
            // books keeps 8 slots per classification, one per pass; -1 marks a pass with nothing
            // to add.
            this.books[u] = (cascade[u >> 3] & 1 << (u & 7)) != 0 ? readBits.ReadBits(8) : -1;
        }
    }

    /// <summary>
    /// Decode one packet
    /// </summary>
    /// <param name="bitUnpacker">Bit unpacker.</param>
    /// <param name="c">Channel count</param>
    /// <param name="vectors">Vectors.</param>
    /// <param name="blockSizeDiv2">Block size div2.</param>
    /// <param name="do_not_decode">Do not decode.</param>
    internal void PacketDecode(VorbisHeader header, BitArray bitUnpacker, int c, float[][] vectors, int blockSizeDiv2, int do_not_decode)
    {
        // Zeroed first so skipped channels and positions outside begin..end read as silence.
        for (int i = 0;  i < c;  ++i)
        {
            float[] vectorsI = vectors[i];
            for (int j = 0;  j < blockSizeDiv2;  ++j)
                vectorsI[j] = 0;
        }

        // Returns once every channel is flagged, leaving the vectors at zero.
        if (do_not_decode == ((1 << c) - 1))
        {
            return;
        }

        int c2;
        // Type 2 decodes one combined vector, so it uses a single classification row and ignores
        // the per-channel flags.
        if (type == 2) {
            c2 = 1;
            do_not_decode = 0;
        }
        else
            c2 = c;

        var codebookConfig1 = header.codebook[classbook];
        int codebookDimensions = codebookConfig1.numDimensions;
        int chunkSize = end - begin;
        // A remainder shorter than partitionSize is not decoded; e.g. range 0..100 with size 32
        // gives 3 partitions.
        int chunkCount = chunkSize / partitionSize;

        int[][] classVectors = new int[c2][];
        for (int k=0; k < c2; ++k) classVectors[k] = new int[chunkCount];

        // for 0 <= pass <= 7
        for (int pass = 0;  pass < 8;  ++pass)
        {
            // chunk1 advances inside the loop below, so each classword covers codebookDimensions
            // partitions.
            for (int chunk1=0;  chunk1 < chunkCount;) 
            {
                if (pass == 0) {
                    //for 0 <= j <= ch - 1
                    for (int j = 0; j < c2; ++j)
                        if ((do_not_decode & (1 << j)) == 0)
                    {
                        // The scalar's base-classifications digits, most significant first, give
                        // the classes of consecutive partitions; e.g. 4 classifications, 2
                        // dimensions and value 9 give class 2 then 1. Digits past the last
                        // partition are dropped.
                        var r8 = codebookConfig1.DecodeScalar(bitUnpacker);
                        for (int l = codebookDimensions - 1; l >= 0; --l)
                        {
                            if (chunk1 + l < chunkCount)
                            {
                                classVectors[j][chunk1 + l] = r8 % classifications;
                            }
                            r8 /= classifications;
                        }
                    }
                }

                for (int i=0;  i<codebookDimensions;  ++i)
                {
                    for (int channel = 0; channel < c2; ++channel)
                    {
                        if ((do_not_decode & (1 << channel)) == 0)
                        {
                            var vector = vectors[channel];
                            var vqclass = classVectors[channel];
                            int classification = vqclass[chunk1];
                            int bookNumber = books[8 * classification + pass];
                            if (bookNumber >= 0)
                            {
                                int chunkBegin = begin + chunk1 * partitionSize;
                                var book = header.codebook[bookNumber];
                                switch (type)
                                {
                                    case 0:  // format 0
                                        // Interleaved: with step partitionSize/dimensions, entry l
                                        // of each decoded vector goes l*step further on. E.g. size
                                        // 8 with 2 dimensions puts j1=0 at offsets 0 and 4.
                                        for (int j1=0; (uint)j1 < (uint)(partitionSize / book.numDimensions); ++j1) {
                                            var vectorPass2 = book.DecodeVQ(bitUnpacker);
                                            for (int l=0; (uint)l < (uint)book.numDimensions; ++l)
                                                vector[chunkBegin + j1 + l * (partitionSize / book.numDimensions)] += vectorPass2[l];
                                        }
                                        break;
                                    case 1:  // format 1
                                        // Decoded values are added to consecutive positions of the
                                        // partition.
                                        for (int j1=0; j1 < partitionSize; ) {
                                            var vectorPass2 = book.DecodeVQ(bitUnpacker);
                                            for (int l=0; l < book.numDimensions; ++l)
                                                vector[chunkBegin + j1++] += vectorPass2[l];
                                        }
                                        break;
                                    default:  // format 2
                                        for (int j1=0; j1 < partitionSize; )
                                        {
                                            var vector0 = book.DecodeVQ(bitUnpacker);
                                            for (int l=0; l < book.numDimensions; ++l)
                                            {
                                                int nextPos = chunkBegin + j1;
                                                // Position p goes to channel p % c at index p / c;
                                                // e.g. with 2 channels, p=7 lands in channel 1 at
                                                // index 3.
                                                vectors[nextPos % c][nextPos / c] += vector0[l];
                                                ++j1;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }

                    ++chunk1;
                    // Stops mid-group once the partitions run out.
                    if (chunk1 >= chunkCount) break;
                }
            }
        }
    }
}  // class VorbisResidue
}  // namespace velvimex
