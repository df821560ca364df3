global using InspectorEnum = Cmf;
global using EnumMaskFlag = Cmf;
global using EnumFlagsField = Cmf;
global using EnumFlags = Cmf;
using System;

/// <summary>
/// This is a flags attribute for enums that also carries a policy for future flags, with
/// HideAndKeepOff (future flags stay off) as the default.
/// </summary>
[AttributeUsage(AttributeTargets.Enum)]
public sealed class Cmf: FlagsAttribute
{
    public readonly Cnf futureFlagPolicy;

    public Cmf(Cnf policy = Cnf.HideAndKeepOff)
    {
        this.futureFlagPolicy = policy;
    } // constructor
} // class Cmf
