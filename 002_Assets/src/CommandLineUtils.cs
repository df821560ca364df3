/*
 * Reads key=value pairs from the process command line.
 */
using Logging;
using System;

public class CommandLineUtils {
    public static string GetCommandLineValue(string key) {
        foreach (string str in Environment.GetCommandLineArgs()) {
            // The first argument whose text before '=' equals the key wins; text after a second
            // '=' is dropped, so a=b=c yields b.
            string[] q = str.Split('=');
            if (q.Length < 2)
                continue;
            if (key.Equals(q[0]))
                return q[1];
        }
        return null;
    }

    public static StagingTarget GetStagingTargetFromCommandLine() {
        // An absent key gives null, which falls to None like any unknown value.
        switch (GetCommandLineValue("stagingTarget")) {
            case "development": return StagingTarget.Development;
            case "stable": return StagingTarget.Stable;
            case "live": return StagingTarget.Live;
            default: return StagingTarget.None;
        }
    }
}
