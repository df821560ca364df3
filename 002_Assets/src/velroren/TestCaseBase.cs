using System;
using System.Reflection;

namespace velroren
{
  /// <summary>
  /// Base of a test case: one instance runs one [Test] method (named by SetTestMethod) between
  /// SetUp and TearDown and adds the outcome to the result it is given.
  /// </summary>
  public abstract class TestCaseBase
  {
    private string m_testMethod;

    public virtual void SetUp()
    {
    }

    public virtual void TearDown()
    {
    }

    public void SetTestMethod(string name)
    {
      m_testMethod = name;
    }

    public TestResult Run(TestResult result)
    {
      if (result == null)
      {
        result = new TestResult();
      }
      string testName = GetType().Name + "." + m_testMethod;
      try
      {
        SetUp();
        try
        {
          GetType().GetMethod(m_testMethod, Type.EmptyTypes).Invoke(this, null);
        }
        finally
        {
          TearDown();
        }
        result.Passed.Add(testName);
      }
      catch (Exception ex)
      {
        // Invoke wraps what the test threw.
        Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
        TestException testException = cause as TestException;
        result.Failures.Add(new TestResult.Failure
        {
          TestName = testName,
          Message = cause.Message,
          StackFrame = testException != null ? testException.StackFrame : null
        });
      }
      return result;
    }
  }
}
