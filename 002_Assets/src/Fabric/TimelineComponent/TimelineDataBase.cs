/*
 * Declares timeline enums for curve shapes, the driven property (volume or pitch), wrap modes,
 * trigger timing and stop behaviour.
 */
namespace Fabric.TimelineComponent
{
    public enum TimelineCurveType
    {
        Bezier,
        Linear,
        Flat,
        Log,
    }

    public enum TimelineObjectType
    {
        Volume,
        Pitch,
    }

    public enum TimelineWrapMode
    {
        OneShot,
        Loop,
        PingPong,
    }

    public enum TriggerAction
    {
        OnCursor,
        OnWaitingForPrevious,
        OnPlay,
    }

    public enum StopAction
    {
        KeepPlaying,
        PlayToEnd,
        Cutoff,
    }

    /// <summary>
    /// Curve adds Raised and five power types, so shared names differ in value: Flat is 2 in
    /// TimelineCurveType but 8 here. Converting between the two enums by cast would pick the wrong
    /// member.
    /// </summary>
    public enum Curve
    {
        Bezier,
        Linear,
        Raised,
        PowerType_1,
        PowerType_2,
        PowerType_3,
        PowerType_4,
        PowerType_5,
        Flat,
        Log
    }
}
