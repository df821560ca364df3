using System;


namespace velroren
{
  /**
      \brief A custom test attribute to mark the method as a test case
      \note The custom attribute has AllowMultiple = false attribute, so that duplicate list elements are not created
  **/
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
  public class TestAttribute : Attribute
  {
    /// \brief initialize
    public TestAttribute() { }
  }

}
