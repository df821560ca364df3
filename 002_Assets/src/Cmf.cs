global using InspectorEnum = Cmf;
global using EnumMaskFlag = Cmf;
global using EnumFlagsField = Cmf;
global using EnumFlags = Cmf;
using System;

/// <summary>
/// This is a flags attribute for enums that also carries a policy for future flags, with
/// DenyFutureFlags as the default.
/// </summary>
[AttributeUsage(AttributeTargets.Enum)]
public sealed class Cmf: FlagsAttribute
{
    public readonly Cnf futureFlagPolicy;

    public Cmf(Cnf policy = Cnf.DenyFutureFlags)
    {
        this.futureFlagPolicy = policy;
    } // constructor
} // class Cmf
