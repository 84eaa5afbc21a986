using Xunit;

namespace Tests.LinearXForms
{
  /// <summary>Part 028's hidden sanity transform node: where no sanity transforms are made, it leaves the geometry alone and says so.</summary>
  public class SanityXFormTests
  {
    [Fact]
    public void SanityXFormWarnsAndSetsNothingWhenNoTransformIsMade()
    {
      Assert.Contains("Geometry (G): no data\nWackometry (W): no data\nWarning: Geometry was already deemed sane",
        HostSession.Run("Solve \"Sanity XForm\" \"G=1e9,0,0;1e9,1,0\""));
    }
  }
}
