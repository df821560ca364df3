/*
 * Decodes Vorbis floor type 1 in three stages that share the tables the constructor builds. The
 * constructor reads the partition classes, subclass books and x positions from the setup header,
 * then precomputes each point's left-to-right order and its two neighbours. PacketDecode reads one
 * channel's raw y values into a reusable STATE. SynthMul predicts each point from its neighbours
 * to get final amplitudes, then draws straight lines between the used points and multiplies the
 * inverse-dB curve into the residue. PacketDecode must fill the STATE before SynthMul reads it,
 * since SynthMul uses state.Y without a check.
 */
using Vorbis;
using System;

namespace velvimex
{

/// <summary>
/// A floor configuration (Vorbis I floor type 1): reads its setup from the codec header, decodes a
/// packet's floor values, and multiplies the rendered curve into a channel's residue.
/// </summary>
class Floor
{
    /// <summary>One channel's decoded floor values for the current packet.</summary>
    public class STATE
    {
        /// <summary>
        /// Raw values in xList order. The array is kept across packets and only ever grown, so it
        /// can be longer than values.
        /// </summary>
        public int[] Y;
    }

    private int partitions;
    /// <summary>
    /// Class of each partition; several partitions can share a class, so each class's settings are
    /// stored once.
    /// </summary>
    private int[] partitionClass;
    private int[] classDimensions;
    private int[] classSubclasses;
    private int[] classMasterbook;
    /// <summary>
    /// Per class, 2^subclasses book numbers; -1 means that subclass reads nothing and its point's
    /// value is 0.
    /// </summary>
    private int[][] subclassBooks;
    private int multiplier;
    /// <summary>
    /// Entry 0 is x = 0, entry 1 is 2^rangeBits, and the rest follow in partition order, unsorted.
    /// </summary>
    private int[] xList;
    private int values;
    // The x positions in ascending order, as indices into xList, and each point's neighbours.
    private int[] sortedOrder;
    private int[] lowNeighbor, highNeighbor;

    /// <summary>
    /// Indexed by multiplier - 1; range times multiplier comes to about 256 steps for every
    /// multiplier.
    /// </summary>
    private static readonly int[] Ranges = { 256, 128, 86, 64 };
    private static readonly float[] InverseDbTable = BuildInverseDbTable();

    internal Floor(BitArray readBits)
    {
        int floorType = readBits.ReadBits(16);
        if (floorType != 1) throw new Exception("floorType " + floorType);

        partitions = readBits.ReadBits(5);
        partitionClass = new int[partitions];
        // Starting at -1 makes zero partitions give empty class tables.
        int maximumClass = -1;
        for (int i = 0; i < partitions; i++)
        {
            partitionClass[i] = readBits.ReadBits(4);
            if (partitionClass[i] > maximumClass) maximumClass = partitionClass[i];
        }

        classDimensions = new int[maximumClass + 1];
        classSubclasses = new int[maximumClass + 1];
        classMasterbook = new int[maximumClass + 1];
        subclassBooks = new int[maximumClass + 1][];
        for (int i = 0; i <= maximumClass; i++)
        {
            classDimensions[i] = readBits.ReadBits(3) + 1;
            classSubclasses[i] = readBits.ReadBits(2);
            if (classSubclasses[i] != 0) classMasterbook[i] = readBits.ReadBits(8);
            // The 2-bit count gives 1, 2, 4 or 8 subclass books per class.
            subclassBooks[i] = new int[1 << classSubclasses[i]];
            for (int j = 0; j < subclassBooks[i].Length; j++)
                subclassBooks[i][j] = readBits.ReadBits(8) - 1;
        }

        multiplier = readBits.ReadBits(2) + 1;
        int rangeBits = readBits.ReadBits(4);
        int count = 2;
        // Example: class dimensions 3 and 2 with partitions [0, 1, 0] give 2 + 3 + 2 + 3 = 10
        // points.
        for (int i = 0; i < partitions; i++) count += classDimensions[partitionClass[i]];
        xList = new int[count];
        xList[0] = 0;
        xList[1] = 1 << rangeBits;
        values = 2;
        for (int i = 0; i < partitions; i++)
        {
            int c = partitionClass[i];
            for (int j = 0; j < classDimensions[c]; j++)
                xList[values++] = readBits.ReadBits(rangeBits);
        }

        sortedOrder = new int[values];
        for (int i = 0; i < values; i++) sortedOrder[i] = i;
        // Only the indices are sorted; xList keeps packet order, because PacketDecode fills y in
        // that order.
        Array.Sort(sortedOrder, (a, b) => xList[a].CompareTo(xList[b]));

        lowNeighbor = new int[values];
        highNeighbor = new int[values];
        // Neighbours are searched only among earlier points. Example: for xList [0, 128, 64, 32],
        // point 3 gets low 0 and high 2 (x = 64).
        for (int i = 2; i < values; i++)
        {
            int low = 0, high = 1;
            for (int j = 0; j < i; j++)
            {
                if (xList[j] < xList[i] && xList[j] > xList[low]) low = j;
                if (xList[j] > xList[i] && xList[j] < xList[high]) high = j;
            }
            lowNeighbor[i] = low;
            highNeighbor[i] = high;
        }
    }

    /// <summary>
    /// Reads the floor values of one channel. False when the packet marks the channel unused.
    /// </summary>
    internal bool PacketDecode(VorbisHeader header, BitArray bitUnpacker, ref STATE state)
    {
        if (state == null) state = new STATE();
        if (state.Y == null || state.Y.Length < values) state.Y = new int[values];
        int[] y = state.Y;

        // A zero bit means the channel has no floor this packet; state.Y keeps its old contents.
        if (bitUnpacker.ReadBit() == 0) return false;

        int range = Ranges[multiplier - 1];
        // Bits for the two end points: ILog(255) = 8 for multiplier 1, ILog(85) = 7 for multiplier
        // 3.
        int bits = ILog(range - 1);
        y[0] = bitUnpacker.ReadBits(bits);
        y[1] = bitUnpacker.ReadBits(bits);
        int offset = 2;
        for (int i = 0; i < partitions; i++)
        {
            int c = partitionClass[i];
            int cdim = classDimensions[c];
            int cbits = classSubclasses[c];
            int csub = (1 << cbits) - 1;
            int cval = 0;
            // One masterbook value packs a subclass index for each point of the partition, cbits
            // bits each, lowest bits first.
            if (cbits > 0) cval = header.codebook[classMasterbook[c]].DecodeScalar(bitUnpacker);
            for (int j = 0; j < cdim; j++)
            {
                // Example: cbits = 1, cval = 0b10: point 0 uses subclass 0, and after the shift
                // point 1 uses subclass 1.
                int book = subclassBooks[c][cval & csub];
                cval >>= cbits;
                y[offset + j] = book >= 0 ? header.codebook[book].DecodeScalar(bitUnpacker) : 0;
            }
            offset += cdim;
        }
        return true;
    }

    /// <summary>Renders the decoded floor curve and multiplies it into the first n values of vector.</summary>
    internal void SynthMul(ref STATE state, float[] vector, int n)
    {
        int[] y = state.Y;
        int range = Ranges[multiplier - 1];
        // New arrays on each call. step2 marks the points that take part in line drawing.
        int[] finalY = new int[values];
        bool[] step2 = new bool[values];
        finalY[0] = y[0];
        finalY[1] = y[1];
        step2[0] = step2[1] = true;
        for (int i = 2; i < values; i++)
        {
            int low = lowNeighbor[i], high = highNeighbor[i];
            // Both neighbours come earlier in xList, so their final values are already set.
            int predicted = RenderPoint(xList[low], finalY[low], xList[high], finalY[high], xList[i]);
            int val = y[i];
            int highroom = range - predicted;
            int lowroom = predicted;
            // Example: predicted 100, range 256: highroom 156, lowroom 100, room 200. val 5 gives
            // 97, val 6 gives 103, and val 210 gives 210.
            int room = (highroom < lowroom ? highroom : lowroom) * 2;
            if (val != 0)
            {
                step2[low] = step2[high] = step2[i] = true;
                // At or past room the offset no longer alternates sides; it goes entirely into the
                // side with more space.
                if (val >= room)
                    finalY[i] = highroom > lowroom ? val - lowroom + predicted : predicted - val + highroom - 1;
                else
                    finalY[i] = (val & 1) != 0 ? predicted - (val + 1) / 2 : predicted + val / 2;
            }
            else
            {
                // An unchanged point is left out of line drawing, so the curve passes straight
                // over it.
                step2[i] = false;
                finalY[i] = predicted;
            }
        }

        // The smallest x is 0, since all read positions are non-negative; amplitudes are scaled by
        // multiplier into the table's index range.
        int lx = 0, ly = finalY[sortedOrder[0]] * multiplier, hx = 0, hy = 0;
        for (int k = 1; k < values; k++)
        {
            int i = sortedOrder[k];
            if (!step2[i]) continue;
            hy = finalY[i] * multiplier;
            hx = xList[i];
            RenderLine(lx, ly, hx, hy, vector, n);
            lx = hx;
            ly = hy;
        }
        // Past the last used point, the curve stays flat at that amplitude up to n.
        if (hx < n) RenderLine(hx, hy, n, hy, vector, n);
    }

    private static int RenderPoint(int x0, int y0, int x1, int y1, int x)
    {
        int dy = y1 - y0;
        int adx = x1 - x0;
        int err = Math.Abs(dy) * (x - x0);
        // Division is applied to the magnitude and truncates, so the result rounds toward y0 on
        // both rising and falling lines. Example: (0,10) to (64,40) at x = 16 gives 30*16/64 = 7,
        // so 17.
        int off = err / adx;
        return dy < 0 ? y0 - off : y0 + off;
    }

    // Draws the integer line from (x0, y0) up to x1 (not included), multiplying each point's dB
    // value into vector; points at or past n are left alone.
    private static void RenderLine(int x0, int y0, int x1, int y1, float[] vector, int n)
    {
        int dy = y1 - y0;
        int adx = x1 - x0;
        if (adx <= 0) return;
        int ady = Math.Abs(dy);
        int baseStep = dy / adx;
        int sy = dy < 0 ? baseStep - 1 : baseStep + 1;
        int x = x0, y = y0, err = 0;
        // Leftover slope after the whole steps per x. Example: dy 10, adx 4: base 2, sy 3, ady 2,
        // so y runs 0, 2, 5, 7 before reaching 10 at x1.
        ady -= Math.Abs(baseStep) * adx;
        // Masking with 255 keeps the index within the 256-entry table.
        if (x < n) vector[x] *= InverseDbTable[y & 255];
        for (x = x0 + 1; x < x1 && x < n; x++)
        {
            err += ady;
            if (err >= adx)
            {
                err -= adx;
                y += sy;
            }
            else
            {
                y += baseStep;
            }
            vector[x] *= InverseDbTable[y & 255];
        }
    }

    private static int ILog(int v)
    {
        int bits = 0;
        // Counts the bits needed to write v: ILog(0) = 0, ILog(1) = 1, ILog(255) = 8, ILog(256) =
        // 9.
        while (v > 0) { bits++; v >>= 1; }
        return bits;
    }

    // 256 steps of 35/64 dB, from about -139.5 dB up to 0 dB.
    private static float[] BuildInverseDbTable()
    {
        var table = new float[256];
        for (int i = 0; i < 256; i++) table[i] = (float)Math.Pow(10.0, (i - 255) * 0.546875 / 20.0);
        return table;
    }
}
}
