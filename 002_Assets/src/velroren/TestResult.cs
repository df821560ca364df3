using System.Collections.Generic;

namespace velroren
{
  /// <summary>
  /// What a run of test cases gave: the tests run, and for each failed one its name and why.
  /// </summary>
  public class TestResult
  {
    public class Failure
    {
      public string TestName;
      public string Message;
      /// <summary>Where the failed expectation was made, when a TestException knows it.</summary>
      public System.Diagnostics.StackFrame StackFrame;
    }

    public readonly List<string> Passed = new List<string>();
    public readonly List<Failure> Failures = new List<Failure>();

    public int RunCount
    {
      get { return Passed.Count + Failures.Count; }
    }
  }
}
