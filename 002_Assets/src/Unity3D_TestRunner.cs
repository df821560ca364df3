using System;
using System.Linq;
using System.Reflection;
using UnityEngine;


/**
  \brief A simple runner that runs all the test
**/
public class Unity3D_TestRunner : MonoBehaviour
{
  #region Unity Scripting API
  /// <summary>
  /// Runs every discovered suite on Start without TeamCity output.
  /// </summary>
  private void Start()
  {
    // Should log to TeamCity?
    bool logToTeamCity = false;

    // Run it
    RunAllUnitTests(logToTeamCity);
  }
  #endregion

  /**
    \brief Run all the unit tests
    \param logToTeamCity pass true to log results to TeamCity
  **/
  public static void RunAllUnitTests(bool logToTeamCity = false)
  {
    // Create a test suite
    var testSuite = new velroren.TestSuite();

    // Iterate all the assemblies to find all the types that are test suite
    var types = from assembly in AppDomain.CurrentDomain.GetAssemblies()
                from type in assembly.GetTypes()
                let attributes = type.GetCustomAttributes(typeof(velroren.TestSuiteAttribute), true)
                where attributes != null && attributes.Length > 0
                select new { type, attributes = attributes.Cast<velroren.TestSuiteAttribute>() };

    // Iterate and add test suites to the test suite container
    foreach (var instance in types)
    {
      // Attribute lookup also matches subclasses of marked types. Each type needs a public
      // parameterless constructor and must derive from TestCaseBase, or the null cast makes AddAll
      // throw.
      testSuite.AddAll(Activator.CreateInstance(instance.type) as velroren.TestCaseBase);
    }

    // Run the test
    var results = testSuite.Run(null);

    // Print results
    new ConsolePrinter() { logToTeamCity = logToTeamCity }.LogResults(results);
  }
}
