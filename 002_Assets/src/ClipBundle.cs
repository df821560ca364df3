/*
 * Rebuilds one byte array from stored parts, some copied raw and some decoded through shared
 * headers by ClipDecoder.ToWav. ReconstructIterator first builds a VorbisHeader for each header,
 * then sums the output size, then fills the buffer part by part, yielding a progress fraction
 * after each part. Headers and parts are nulled as they are consumed, so the iterator can run only
 * once on a given instance. The result appears in reconstructed only after every part succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class ClipBundle : ScriptableObject
{
    [Serializable]
    public sealed class Header
    {
        public byte[] data;
    }

    [Serializable]
    public sealed class Part
    {
        public int header;
        public byte[] data;
    }

    public Header[] headers;
    public Part[] parts;
    [NonSerialized]
    public byte[] reconstructed;

    public IEnumerator<float> ReconstructIterator()
    {
        var constructedHeaders = new VorbisHeader[headers.Length];
        for (int i = 0; i < headers.Length; i++) {
            constructedHeaders[i] = new VorbisHeader(headers[i].data);
            headers[i] = null; // save memory
            yield return 0;
        }
        int clipBundleSize = 0;
        for (int i = 0; i < parts.Length; i++) {
            Part part = parts[i];
            if (part.header == -1) {
                clipBundleSize += part.data.Length;
            } else {
                // A decoded part's first four bytes give its output size, little-endian: bytes 10
                // 27 00 00 (hex) add 10000.
                clipBundleSize += part.data[0]             |
                                 (part.data[1] <<  8) |
                                 (part.data[2] << 16) |
                                 (part.data[3] << 24);
            }
        }
        var clipBundleData = new byte[clipBundleSize];
        int clipBundlePos = 0;
        for (int i = 0; i < parts.Length; i++) {
            Part part = parts[i];
            parts[i] = null; // save memory
            if (part.header == -1) {
                Array.Copy(part.data, 0, clipBundleData, clipBundlePos, part.data.Length);
                clipBundlePos += part.data.Length;
            } else {
                var header = constructedHeaders[part.header];
                // ToWav returns the position just after the bytes it wrote.
                clipBundlePos = new ClipDecoder(header, part.data).ToWav(clipBundleData, clipBundlePos);
            }
            yield return (float) (i + 1) / parts.Length;
        }
        // A mismatch means a size prefix disagreed with the decoded output.
        if (clipBundlePos != clipBundleSize) {
            throw new Exception();
        }
        reconstructed = clipBundleData;
    }
}
