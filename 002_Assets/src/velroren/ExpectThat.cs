/*
 * Each check throws a TestException whose message is fixed or built from the values, and
 * TestCaseBase.Run records it as that test's failure.
 */
using System.Collections.Generic;

namespace velroren
{
  /// <summary>The checks a test makes; a failed check throws a TestException.</summary>
  public static class ExpectThat
  {
    public static void True(bool condition)
    {
      if (!condition)
      {
        throw new TestException("Expected true but was false");
      }
    }

    public static void False(bool condition)
    {
      if (condition)
      {
        throw new TestException("Expected false but was true");
      }
    }

    public static void Equal<T>(T expected, T actual)
    {
      // EqualityComparer<T>.Default uses IEquatable<T> when T implements it and counts two nulls
      // as equal; in the message a null value concatenates as empty text.
      if (!EqualityComparer<T>.Default.Equals(expected, actual))
      {
        throw new TestException("Expected " + expected + " but was " + actual);
      }
    }

    public static void NotEqual<T>(T notExpected, T actual)
    {
      if (EqualityComparer<T>.Default.Equals(notExpected, actual))
      {
        throw new TestException("Expected a value other than " + notExpected);
      }
    }
  }
}
