using Xunit;

namespace Tests.LinearXForms
{
  /// <summary>Part 028's twisted-box nodes: a box target is cast to a twisted box and points are mapped into it trilinearly.</summary>
  public class TwistedBoxTests
  {
    [Fact]
    public void BoxMorphMapsAPointIntoTheTargetBoxAndRefusesAFlatReference()
    {
      // (1,1,1) is the middle of the 2×2×2 reference: it lands in the middle of the 4×2×6 target.
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  2,1,3\n", HostSession.Run("Solve \"Box Morph\" G=1,1,1 R=box(0,0,0;2,2,2) T=box(0,0,0;4,2,6)"));
      Assert.Contains("Error: Cannot morph from a degenerate box", HostSession.Run("Solve \"Box Morph\" G=1,1,1 R=box(0,0,0;2,2,0) T=box(0,0,0;4,2,6)"));
    }
  }
}
