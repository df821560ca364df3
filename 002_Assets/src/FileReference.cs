using System;

/// <summary>A string field naming a file under Folder; Required says whether one must be picked.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class FileReferenceAttribute : Attribute
{
    public FileReferenceAttribute(string folder, bool required)
    {
        Folder = folder;
        Required = required;
    }

    public string Folder { get; private set; }

    public bool Required { get; private set; }
}
