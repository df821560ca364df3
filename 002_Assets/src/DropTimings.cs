global using SurrenderSettings = DropTimings;
using UnityEngine;

public static class DropTimings
{
    /// <summary>
    /// 480 seconds is 8 minutes; this has to stay equal to the server setting
    /// Map.SecondsRequiredForDrop.
    /// </summary>
    public static int secondsNeededBeforeAllowed = 480; //8 minutes NOTE - this should match the web config setting Map.SecondsRequiredForDrop
    /// <summary>
    /// 61 seconds rather than 60, because the check rounds to the nearest minute and an exact
    /// minute could round down.
    /// </summary>
    public static int minimumTimeNeeded = 61; //only required because the calculation is to the nearest minute, so it needs to be slightly more
}
