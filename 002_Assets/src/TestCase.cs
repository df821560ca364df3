/// <summary>
/// The TestSuite attribute lets Unity3D_TestRunner find this class. Each Test method runs on its
/// own instance.
/// </summary>
[velroren.TestSuite]
public class TestCase : velroren.TestCaseBase
{
  public TestCase() { }

  public override void SetUp()
  {
  }


  public override void TearDown()
  {
  }


  /// \sa ExpectThat.True
  /// \sa ExpectThat.False
  [velroren.Test]
  public void Test_EnsureTrue()
  {
    velroren.ExpectThat.True(true);
  }


  /// \sa ExpectThat.True
  /// \sa ExpectThat.False
  [velroren.Test]
  public void Test_EnsureFalse()
  {
    velroren.ExpectThat.False(false);
  }


  /// \sa ExpectThat.Equal
  /// \sa ExpectThat.NotEqual
  [velroren.Test]
  public void Test_EnsureEqual()
  {
    int value2 = 10;
    velroren.ExpectThat.Equal(10, value2);
  }

}
