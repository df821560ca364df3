using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace velroren
{
  /// <summary>
  /// A test suite is composed of one or more Test case (s)
  /// </summary>
  public class TestSuite
  {
  #region Public API

    /// \brief Create an instance
    /// \note There are no further actions to contruct a test suite
    public TestSuite()
    {
    }


    /// \brief Destroy the instance
    /// \note There are no further actions to destruct a test suite
    ~TestSuite()
    {
      m_tests = null;
    }


    /// \brief Add all the tests from the callee to the local collection
    /// \param obj An object of the type TestCaseBase.
    /// \sa TestCaseBase
    public void AddAll(TestCaseBase obj)
    {
      // Null is what the runner passes when its cast to TestCaseBase fails.
      if (obj == null)
      {
        throw new Exception("Invalid test case encountered.");
      }

      // Get the local type
      Type type = obj.GetType();


      // Find all the methods that are marked as test
      foreach (MethodInfo info in type.GetMethods())
      {
        // Each Test method gets a fresh instance of its type, so tests share no fields.
        // AllowMultiple is false, so there is at most one instance per method.
        foreach (object item in info.GetCustomAttributes(typeof(TestAttribute), false))
        {
          Attribute attr = item as Attribute;
          if (attr != null)
          {
            // Create the test case
            // Get a handle to the constructor to initialize a constructed instance
            ConstructorInfo[] constructors = type.GetConstructors();
            // A type with no public constructor is skipped. The first public constructor is
            // invoked without arguments.
            if (0 < constructors.Length)
            {
              // Create an instance using the first public constructor
              var testCase = constructors[0].Invoke(null) as TestCaseBase;
              testCase.SetTestMethod(info.Name);
              m_tests.Add(testCase);
            }
          }
        }
      }
    }



    /// \brief Run all the tests
    /// \param result pass unserialized result type
    /// \return result with updated information
    /// \sa TestResult
    public TestResult Run(TestResult result)
    {
      // Tests run in the order they were added. Each run's result is fed into the next, starting
      // from the caller's value, which is null from the runner.
      foreach (var test in m_tests)
      {
        // Run the tests
        result = test.Run(result);
      }


      // Return the result
      return result;
    }
  #endregion

    /// \brief Hold a collection of the tests
    /// \sa TestAttribute
    List<TestCaseBase> m_tests = new List<TestCaseBase>();
  }
}
