using Xunit;

public class BuildTests
{
    [Fact]
    public void TheGameAssemblyLoads()
    {
        Assert.Equal("Assembly-CSharp", typeof(Faction).Assembly.GetName().Name);
    }
}
