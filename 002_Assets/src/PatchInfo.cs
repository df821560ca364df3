/*
 * Describes one update as returned by the update server: an optional action, version strings, the
 * locations of the patch and patcher with their base64 signatures, a size and notes. Patcher
 * deserializes it from XML and treats a null Action as corrupt data. The size is kept as text, so
 * HasPatchSize checks that it parses as a number before ReadablePatchSize scales it to B, KB, MB
 * or GB.
 */
using System;
using System.Xml.Serialization;

using NullableEnumPatchAction = System.Nullable<UpdateRequirement>;

public class PatchInfo
{
    public NullableEnumPatchAction Action;

    public string OldVersion;
    public string NewVersion;

    public string PatchUri;
    public string PatchSig;
    public string PatchSize;

    public string PatcherUri;
    public string PatcherSig;
    public string PatchNotes;

    private const double KB = 1024;
    private const double MB = 1024 * 1024;
    private const double GB = 1024 * 1024 * 1024;

    /// <summary>
    /// <c>true</c> if there is meaningful information in the PatchSize field, <c>false</c> otherwise.
    /// </summary>
    public bool HasPatchSize() {
        if(StringExtensions.IsNullOrWhiteSpace(PatchSize)) { return false; }

        try {
            // The parsed value is discarded; only whether parsing throws matters.
            Convert.ToDouble(PatchSize);
        } catch(Exception) {
            return false;
	    }

        return true;
    }

    public string ReadablePatchSize()
    {
        if (!HasPatchSize()) { return null; }
        
        double num = Convert.ToDouble(PatchSize);
        string suffix;

        // A unit is used only when the value is strictly above it, so 1536 gives 1.50 KB while
        // exactly 1024 stays 1024.00 B.
        if (num > GB)
        {
            num = num / GB;
            suffix = "GB";
        }
        else if (num > MB)
        {
            num = num / MB;
            suffix = "MB";
        }
        else if (num > KB)
        {
            num = num / KB;
            suffix = "KB";
        }
        else { suffix = "B"; }

        return num.ToString("F2") + " " + suffix;
    }

    public string ConvertToReadableSize(double num)
    {
        if (!HasPatchSize()) { return null; }

        string suffix;

        if (num > GB)
        {
            num = num / GB;
            suffix = "GB";
        }
        else if (num > MB)
        {
            num = num / MB;
            suffix = "MB";
        }
        else if (num > KB)
        {
            num = num / KB;
            suffix = "KB";
        }
        else { suffix = "B"; }

        return num.ToString("F2") + " " + suffix;
    }
}
