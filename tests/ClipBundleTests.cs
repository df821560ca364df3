using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ClipBundleTests
{
    // Clip-bundle rebuild (ClipBundle.ReconstructIterator with the Vorbis setup and packet classes): raw parts are
    // copied, an encoded part decodes to the byte count it announces, and a codebook without its sync is refused.
    [Fact]
    public void RebuildGivesTheAnnouncedBytesAndRefusesAWrongCodebookSync()
    {
        byte[] raw = { 1, 2, 3 };
        // 100 bytes of 16-bit mono; three packets of one short block (64) whose floor marks the channel unused:
        // the first yields nothing, the next two 32 frames each, of which 18 are kept.
        byte[] clip = { 100, 0, 0, 0, 2, 1, 0, 1, 0, 1, 0 };
        ClipBundle bundle = Bundle(Setup(0x564342), raw, clip);
        IEnumerator<float> rebuild = bundle.ReconstructIterator();
        while (rebuild.MoveNext()) { }
        Assert.Equal(1f, rebuild.Current);
        Assert.Equal(raw.Concat(new byte[100]).ToArray(), bundle.reconstructed);   // silence is 0 in 16-bit
        UnityEngine.Object.Destroy(bundle);

        ClipBundle wrong = Bundle(Setup(0x564343), raw, clip);
        Assert.ThrowsAny<Exception>(() => wrong.ReconstructIterator().MoveNext());
        Assert.Null(wrong.reconstructed);
        UnityEngine.Object.Destroy(wrong);
    }

    static ClipBundle Bundle(byte[] setup, byte[] raw, byte[] clip)
    {
        ClipBundle bundle = ScriptableObject.CreateInstance<ClipBundle>();
        bundle.headers = new[] { new ClipBundle.Header { data = setup } };
        bundle.parts = new[] { new ClipBundle.Part { header = -1, data = raw }, new ClipBundle.Part { header = 0, data = clip } };
        return bundle;
    }

    // A mono setup header: block sizes 64, one codebook (two entries of length 1, no lookup), floor 1 with no
    // partitions, residue 0 over 32 values, one mapping and one short-block mode.
    static byte[] Setup(int sync)
    {
        List<(int value, int bits)> fields = new List<(int, int)>
        {
            (6, 4), (6, 4), (0, 8),
            (sync, 24), (1, 16), (2, 24), (0, 1), (0, 1), (0, 5), (0, 5), (0, 4),
            (0, 6), (0, 16),
            (0, 6), (1, 16), (0, 5), (0, 2), (6, 4),
            (0, 6), (0, 16), (0, 24), (32, 24), (15, 24), (0, 6), (0, 8), (0, 3), (0, 1),
            (0, 6), (0, 16), (0, 1), (0, 1), (0, 2), (0, 8), (0, 8), (0, 8),
            (0, 6), (0, 1), (0, 16), (0, 16), (0, 8),
        };
        List<byte> bytes = new List<byte> { 1 };   // channels
        int bit = 0;
        foreach ((int value, int bits) in fields)
            for (int i = 0; i < bits; i++, bit++)
            {
                if (bit % 8 == 0) bytes.Add(0);
                bytes[bytes.Count - 1] |= (byte)(((value >> i) & 1) << (bit % 8));
            }
        return bytes.ToArray();
    }
}
