/*
 * Converts between UTC DateTime values and Unix epoch timestamps by offsetting from a fixed 1970
 * UTC origin, and gives the current UTC time.
 */
global using TimeUtil = DateTimeExtensions;
using System;


public static class DateTimeExtensions
{
    private static DateTime UNIX_EPOCH_START = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static DateTime FromUnixEpochMillisUTC(long timestamp) {
        return UNIX_EPOCH_START.AddMilliseconds(timestamp);
    }

    public static DateTime FromUnixEpochSecondsUTC(long timestamp) {
        return UNIX_EPOCH_START.AddSeconds(timestamp);
    }

    public static long ToUnixEpochMillisUTC(DateTime date) {
        // The cast truncates fractional milliseconds toward zero, so a date 1.7 ms after the epoch
        // gives 1.
        return (long)(date - UNIX_EPOCH_START).TotalMilliseconds;
    }
    
    public static DateTime Now {
        get {
            return DateTime.UtcNow;
        }
    }
}
