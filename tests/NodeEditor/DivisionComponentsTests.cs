/*
 * Each test solves a division component through HostSession.Run on the shared line or polyline
 * inputs, plus an input the component rejects. Results are matched in the output text. The line
 * runs 0 to 10 along X, with its parameter equal to its length. The polyline's two segments have
 * length 10 each, and its parameters run 0 to 2, one per segment.
 */
using Xunit;

namespace Tests.NodeEditor
{
  /// <summary>Part 013's curve division components, each solved from the host's Solve line on a line, a polyline and a rejected input.</summary>
  public class DivisionComponentsTests
  {
    const string Line = "C=line(0,0,0;10,0,0)";
    const string Polyline = "C=polyline(0,0,0;10,0,0;10,10,0)";

    [Fact]
    public void DivideCurveGivesCountPlusOnePointsAndMergesKinks()
    {
      var line = HostSession.Run($"Solve Divide {Line} N=5");
      // Count 5 on a length of 10 gives steps of 2 and six points, both ends included.
      Assert.Contains("Points (P) {0}: 6 item(s)\n  0,0,0\n  2,0,0\n  4,0,0\n  6,0,0\n  8,0,0\n  10,0,0\n", line);
      Assert.Contains("Tangents (T) {0}: 6 item(s)\n  1,0,0\n", line);
      Assert.Contains("Parameters (t) {0}: 6 item(s)\n  0\n  2\n  4\n  6\n  8\n  10\n", line);
      // Three segments of 20/3 put no division on the corner at t=1; Kinks adds it.
      var polyline = HostSession.Run($"Solve \"Divide Curve\" {Polyline} N=3 K=true");
      // The kink at t=1 sits between the first division, 20/3 along, at t≈0.667 and the second,
      // 40/3 along, at t≈1.333; five points in all.
      Assert.Contains("Parameters (t) {0}: 5 item(s)\n  0\n  0.666666666666667\n  1\n  1.33333333333333\n  2\n", polyline);
      Assert.Contains("Points (P) {0}: 5 item(s)\n  0,0,0\n  6.66666666666667,0,0\n  10,0,0\n  10,3.33333333333333,0\n  10,10,0\n", polyline);
      Assert.Contains("Warning: The division count must be at least 0.", HostSession.Run($"Solve Divide {Line} N=-1"));
    }

    [Fact]
    public void DivideLengthStepsAlongTheCurve()
    {
      // Steps of 3 reach 9; the leftover 1 gives no point at the end.
      Assert.Contains("Points (P) {0}: 4 item(s)\n  0,0,0\n  3,0,0\n  6,0,0\n  9,0,0\n", HostSession.Run($"Solve DivLength {Line} L=3"));
      var polyline = HostSession.Run($"Solve DivLength {Polyline} L=8");
      // Eight along reaches (8,0,0); another 8 is 6 up the second segment.
      Assert.Contains("Points (P) {0}: 3 item(s)\n  0,0,0\n  8,0,0\n  10,6,0\n", polyline);
      Assert.Contains("Tangents (T) {0}: 3 item(s)\n  1,0,0\n  1,0,0\n  0,1,0\n", polyline);
      Assert.Contains("Error: Division length too small, operation aborted", HostSession.Run($"Solve DivLength {Line} L=0"));
    }

    [Fact]
    public void DivideDistanceCutsTheCurveWithSpheres()
    {
      // 12 would pass the end at 10, so three points.
      Assert.Contains("Points (P) {0}: 3 item(s)\n  0,0,0\n  4,0,0\n  8,0,0\n", HostSession.Run($"Solve DivDist {Line} D=4"));
      // Across the corner the next point is 4 away in a straight line, not along the curve.
      var polyline = HostSession.Rounded(HostSession.Run($"Solve DivDist {Polyline} D=4"));
      // From (8,0,0) the next point (10,y) needs 2²+y²=4², so y=√12≈3.464; the last is 4 further
      // up the straight second segment.
      Assert.Contains("Points (P) {0}: 5 item(s)\n  0,0,0\n  4,0,0\n  8,0,0\n  10,3.464101615,0\n  10,7.464101615,0\n", polyline);
      Assert.Contains("Error: Division distance too small", HostSession.Run($"Solve DivDist {Line} D=0"));
    }

    [Fact]
    public void CurveFramesFallBackToTangentFramesOnStraightCurves()
    {
      var line = HostSession.Run($"Solve Frames {Line} N=2");
      // Along +X the frame takes Y down −Y and Z down −Z.
      Assert.Contains("Frames (F) {0}: 3 item(s)\n  O(0,0,0) X(1,0,0) Y(0,-1,0) Z(0,0,-1)\n  O(5,0,0)", line);
      var polyline = HostSession.Run($"Solve Frames {Polyline} N=4");
      // Points every 5 along the polyline put one at (10,5,0), halfway up the second segment.
      Assert.Contains("  O(10,5,0) X(0,1,0) Y(1,0,0) Z(0,0,-1)\n", polyline);
      // A line straight down: its tangent is crossed with world X, not with world Z.
      Assert.Contains("Frames (F) {0}: 3 item(s)\n  O(0,0,10) X(0,0,-1) Y(0,-1,0) Z(-1,0,0)\n", HostSession.Run("Solve Frames C=line(0,0,10;0,0,0) N=2"));
      Assert.Contains("Warning: Input parameter C failed to collect data", HostSession.Run("Solve Frames N=4"));
    }

    [Fact]
    public void HorizontalFramesLieFlat()
    {
      // Horizontal frames keep Z as world up.
      Assert.Contains("O(5,0,0) X(1,0,0) Y(0,1,0) Z(0,0,1)", HostSession.Run($"Solve HFrames {Line} N=2"));
      var polyline = HostSession.Rounded(HostSession.Run("Solve HFrames C=polyline(0,0,0;10,0,0;10,10,5) N=2"));
      // The second segment has length √(10²+5²)≈11.18; halfway along the whole curve, 10.59, is
      // 0.59 into it, at (10,0.528,0.264). X is the tangent flattened to (0,1,0).
      Assert.Contains("O(10,0.527864045,0.2639320225) X(0,1,0) Y(-1,0,0) Z(0,0,1)", polyline);
      // A vertical line has no horizontal tangent: no frames at all.
      Assert.Contains("Frames (F) {0}: 0 item(s)", HostSession.Run("Solve HFrames C=line(0,0,0;0,0,10) N=2"));
    }

    [Fact]
    public void CurveFrameAtAParameter()
    {
      // On a 10-long vertical line t=5 is its midpoint; the tangent is crossed with world X.
      Assert.Contains("O(0,0,5) X(0,0,1) Y(0,1,0) Z(-1,0,0)", HostSession.Run("Solve Frame C=line(0,0,0;0,0,10) t=5"));
      // t=1.5 is halfway along the polyline's second segment.
      Assert.Contains("O(10,5,0) X(0,1,0) Y(1,0,0) Z(0,0,-1)", HostSession.Run($"Solve Frame {Polyline} t=1.5"));
      Assert.Contains("Warning: Input parameter t failed to collect data", HostSession.Run($"Solve Frame {Line}"));
    }

    [Fact]
    public void DivideByDeviationSplitsIntoEqualSegments()
    {
      var line = HostSession.Run($"Solve DivideDev {Line} N=2");
      // Two equal segments on the line meet at its midpoint.
      Assert.Contains("Points (P) {0}: 3 item(s)\n  0,0,0\n  5,0,0\n  10,0,0\n", line);
      Assert.Contains("Parameters (t) {0}: 3 item(s)\n  0\n  5\n  10\n", line);
      // The polyline's two equal segments meet at the corner.
      Assert.Contains("Points (P) {0}: 3 item(s)\n  0,0,0\n  10,0,0\n  10,10,0\n", HostSession.Run($"Solve DivideDev {Polyline} N=2"));
      Assert.Contains("Error: Count must be larger than one", HostSession.Run($"Solve DivideDev {Line} N=1"));
    }

    [Fact]
    public void ClosedCurvesGiveTheirSeamOnceAndArcsDivideByAngle()
    {
      var circle = HostSession.Run("Solve Divide C=circle(0,0,0;10) N=4");
      // Four points on a closed circle: the seam at (10,0,0) appears once, not again at the end.
      Assert.Contains("Points (P) {0}: 4 item(s)\n  10,0,0\n", circle);
      // The parameters are quarters of 2π.
      Assert.Contains("Parameters (t) {0}: 4 item(s)\n  0\n  1.5707963267949\n  3.14159265358979\n  4.71238898038469\n", circle);
      // Chords of 10 on a circle of radius 10 are sixths of it: a half circle holds three, ending on its end.
      var arc = HostSession.Rounded(HostSession.Run("Solve DivDist C=arc(10,0,0;0,10,0;-10,0,0) D=10"));
      Assert.Contains("Points (P) {0}: 4 item(s)\n  10,0,0\n  5,8.660254038,0\n  -5,8.660254038,0\n  -10,", arc);
    }
  }
}
