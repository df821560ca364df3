/*
 * Turns a TestResult into log lines, treating a null result as an empty one. In TeamCity mode each
 * passed test becomes a started/finished pair and each failure gets a testFailed message between
 * those two, and the method returns without the plain summary. Otherwise every failure is logged
 * as an error and a run/failed count follows.
 */
using velroren;

/// <summary>
/// Prints a test run's result to the log: one line a failure and a summary, or TeamCity service
/// messages when logToTeamCity is set.
/// </summary>
public class ConsolePrinter
{
    public bool logToTeamCity;

    public void LogResults(TestResult results)
    {
        if (results == null)
        {
            results = new TestResult();
        }
        if (logToTeamCity)
        {
            foreach (string name in results.Passed)
            {
                UnityEngine.Debug.Log("##teamcity[testStarted name='" + Escape(name) + "']");
                UnityEngine.Debug.Log("##teamcity[testFinished name='" + Escape(name) + "']");
            }
            foreach (TestResult.Failure failure in results.Failures)
            {
                UnityEngine.Debug.Log("##teamcity[testStarted name='" + Escape(failure.TestName) + "']");
                UnityEngine.Debug.Log("##teamcity[testFailed name='" + Escape(failure.TestName) + "' message='" + Escape(failure.Message) + "']");
                UnityEngine.Debug.Log("##teamcity[testFinished name='" + Escape(failure.TestName) + "']");
            }
            return;
        }
        foreach (TestResult.Failure failure in results.Failures)
        {
            // The file and line are appended only when the failure carries a stack frame;
            // otherwise nothing is added.
            string where = failure.StackFrame != null ? " (" + failure.StackFrame.GetFileName() + ":" + failure.StackFrame.GetFileLineNumber() + ")" : string.Empty;
            UnityEngine.Debug.LogError("Test failed: " + failure.TestName + ": " + failure.Message + where);
        }
        UnityEngine.Debug.Log("Tests run: " + results.RunCount + ", failed: " + results.Failures.Count);
    }

    /// <summary>
    /// Escapes TeamCity's special characters with a leading pipe, e.g. "a'b" becomes "a|'b". The
    /// pipe itself is replaced first so the pipes added afterwards are not doubled; null becomes an
    /// empty string.
    /// </summary>
    private static string Escape(string text)
    {
        return (text ?? string.Empty).Replace("|", "||").Replace("'", "|'").Replace("\n", "|n").Replace("\r", "|r").Replace("[", "|[").Replace("]", "|]");
    }
}
