using System;

/// <summary>
/// This is a flags attribute for enums that also carries a policy for future flags, with
/// HideAndKeepOff (future flags stay off) as the default.
/// </summary>
[AttributeUsage(AttributeTargets.Enum)]
public sealed class EnumDisplay: FlagsAttribute
{
    public readonly EnumDisplayMode futureFlagPolicy;

    public EnumDisplay(EnumDisplayMode policy = EnumDisplayMode.HideAndKeepOff)
    {
        this.futureFlagPolicy = policy;
    } // constructor
} // class EnumDisplay
