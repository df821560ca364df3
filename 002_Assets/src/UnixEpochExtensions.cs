/*
 * Converts a DateTime to milliseconds since the Unix epoch in UTC.
 */
using System;

public static class UnixEpochExtensions
{
    private static DateTime UNIX_EPOCH_START = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long GetUnixEpochMillisUTC(this DateTime dateTime)
    {
        // Local times are converted to UTC first; ticks are 100 ns, so dividing by 10000 gives
        // milliseconds, truncated toward zero.
        return (dateTime.ToUniversalTime() - UNIX_EPOCH_START).Ticks / 10000L;
    } // method GetUnixEpochMillisUTC
} // class UnixEpochExtensions
