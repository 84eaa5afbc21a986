using Xunit;

namespace Tests.CurveComponents
{
  /// <summary>Part 004's hidden nodes and lofts, solved from the host's Solve line.</summary>
  public class HiddenAndLoftComponentsTests
  {
    [Fact]
    public void HiddenNodesJamARectangleIntoEachRoomAndCheckTheirInput()
    {
      // In a 3 by 6 room the best sampled start leaves the far side exactly one wide: (3,5.68) to (2.054,6).
      var jam = HostSession.Run("Solve TwoByFourJam \"R=polyline(0,0,0;4,0,0;4.5,10,0;-0.5,10,0;0,0,0);polyline(0,0,0;3,0,0;3,6,0;0,6,0;0,0,0)\" W=1");
      Assert.Contains("Rectangle (R) {0}: 2 item(s)\n  Rectangle 0.921,0,0 to 3.5411176113834,10,0\n  Rectangle 0.94,0,0 to 2.05387941819983,6,0\n", jam);
      Assert.Contains("Error: Room must have exactly four corners", HostSession.Run("Solve TwoByFourJam R=polyline(0,0,0;4,0,0;4,4,0;0,0,0)"));
      Assert.Contains("Error: Insufficient points for a Swing curve, you need at least 2", HostSession.Run("Solve \"Swing Arc\" C=0,0,0 R=2"));
      var depth = HostSession.Run("Solve \"Curve Depth\" \"C=polyline(0,0,0;10,0,0;10,4,0;0,4,0;0,0,0);polyline(0,0,0;10,0,0;10,4,3;0,4,0)\"");
      Assert.Contains("Preview: 0,0,0 to 10,4,0\nWarning: Only planar curves have a sensible depth metric.", depth);
      // A hundred threads set texture mappings on the document's last mesh object (none here: the calls find nothing).
      Assert.DoesNotContain("Error", HostSession.Run("Solve \"Test Crash\" C=true"));
    }

    [Fact]
    public void LoftsNeedTwoCurvesAndTheirSurfaceIsKernelWork()
    {
      Assert.Contains("Error: At least two curves are required for a loft.", HostSession.Run("Solve \"Fit Loft\" C=line(0,0,0;10,0,0)"));
      // The plane surface rebuilt as the loft's template is the kernel's work: none, so the node stops.
      Assert.Contains("Error: Solution exception:Object reference not set to an instance of an object",
        HostSession.Run("Solve \"Fit Loft\" \"C=line(0,0,0;10,0,0);line(0,5,1;10,5,0);line(0,10,0;10,10,0)\""));
    }
  }
}
