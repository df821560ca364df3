// Stand-in for the FMOD integration's asset attribute: marks a string field as naming an audio event
// (path) in the inspector. It only keeps its arguments.
using System;

[AttributeUsage(AttributeTargets.Field)]
public class FMODAssetAttribute : Attribute
{
    public readonly string path;
    public readonly bool allowEmpty;

    public FMODAssetAttribute(string path, bool allowEmpty)
    {
        this.path = path;
        this.allowEmpty = allowEmpty;
    }
}
