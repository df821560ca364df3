using System;


namespace velroren
{
  /**
      \brief A custom attribute for the test suite
      \note The custom attribute has AllowMultiple = false attribute, so that duplicate 
            Test suite elements are not created
  **/
  [AttributeUsage(AttributeTargets.Class)]
  public class TestSuiteAttribute : Attribute
  {
    /// \brief initialize
    public TestSuiteAttribute() { }
  }

}
