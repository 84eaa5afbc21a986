using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.CurveComponents
{
  /// <summary>Part 004's components, a group (subcategory) at a time, solved from the host's Solve line on curves made here, with one mistake each group checks for.</summary>
  public class CurveComponentsTests
  {
    const string Square = "polyline(0,0,0;4,0,0;4,4,0;0,4,0;0,0,0)";

    [Fact]
    public void TheLibraryLoadsThroughItsInfoClass()
    {
      var list = HostSession.Run("Components");
      Assert.Contains("Circle 3Pt (Circle) Curve/Primitive [secondary] from Curve Components", list);
      Assert.Contains("Curve | Curve (CCX) Intersect/Physical [primary] from Curve Components", list);
    }

    [Fact]
    public void PrimitivesMakeCirclesAndFilletedPolygons()
    {
      Assert.Contains("Circle (C) {0}: 1 item(s)\n  Circle (C:5,5,0 R:7.071067812)\n",
        HostSession.Rounded(HostSession.Run("Solve \"Circle 3Pt\" A=0,0,0 B=10,0,0 C=0,10,0")));
      // A 4x2 rectangle with corners of radius 0.5: 8 of straight sides and a whole circle of radius 0.5.
      Assert.Contains("Length (L) {0}: 1 item(s)\n  11.1415926535898\n",
        HostSession.Run("Solve Rectangle P=plane(0,0,0) X=interval(0,4) Y=interval(0,2) R=0.5"));
      // The least-squares line, spanning the points' projections.
      Assert.Contains("Line (L) {0}: 1 item(s)\n  0,0,0 to 3,3,0\n", HostSession.Run("Solve \"Fit Line\" \"P=0,0,0;1,1,0;2,2,0;3,3,0\""));
      // Four or more points: the fitted sphere cut by the fitted plane, here the points' own circle off world XY.
      Assert.Contains("Radius (R) {0}: 1 item(s)\n  5\n", HostSession.Run("Solve \"Circle Fit\" \"P=1,5,3;1,0,8;1,-5,3;1,0,-2\""));
      Assert.Contains("Warning: Polygon must have at least 3 sides", HostSession.Run("Solve Polygon S=2"));
    }

    [Fact]
    public void BiArcsJoinTwoTangentsAndClosePolyArcs()
    {
      // From the origin heading +X to 10,4,0 heading +X: an S of two arcs of equal radius.
      var s = HostSession.Run("Solve BiArc S=0,0,0 Ts=1,0,0 E=10,4,0 Te=1,0,0");
      Assert.Contains("First arc (A1) {0}: 1 item(s)\n  Arc (C:0,7.25,0 R:7.25 A:0.76101275422473)\n", s);
      Assert.Contains("PolyCurve of 2 segments 0,0,0 to 10,4,0\n", s);
      // Opposite tangents along the chord leave no bi-arc.
      Assert.Contains("Error: BiArc could not be fitted", HostSession.Run("Solve BiArc S=0,0,0 Ts=1,0,0 E=10,0,0 Te=-1,0,0"));
      // Closing a polyarc appends the bi-arc from its end back to its start: three segments, the end at the start
      // within the document's tolerance (its last digits are a rounding residue).
      var closed = Regex.Match(HostSession.Run("Solve PolyArc \"V=0,0,0;5,5,0;10,0,0\" T=0,1,0 C=true"), @"PolyCurve of 3 segments 0,0,0 to (\S+)\n");
      Assert.True(closed.Success);
      var tolerance = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
      Assert.All(closed.Groups[1].Value.Split(','), c => Assert.InRange(double.Parse(c, CultureInfo.InvariantCulture), -tolerance, tolerance));
    }

    [Fact]
    public void PolyArcWithoutATangentStartsWithTheArcThroughItsFirstThreePoints()
    {
      // The arc through 0,0,0, 5,5,0 and 10,0,0, then one arc on to 15,5,0: two segments from the first vertex to the last.
      Assert.Contains("PolyArc (Crv) {0}: 1 item(s)\n  PolyCurve of 2 segments 0,0,0 to 15,5,0\n",
        HostSession.Rounded(HostSession.Run("Solve PolyArc \"V=0,0,0;5,5,0;10,0,0;15,5,0\"")));
    }

    [Fact]
    public void TangentLinesRefuseACircleBelowTheFirstOnesPlane()
    {
      // The second circle's centre lies 5 below the first circle's plane.
      Assert.Contains("Error: Input circles must be co-planar",
        HostSession.Run("Solve \"Tangent Lines (In)\" A=circle(0,0,0;1) B=circle(10,0,-5;1)"));
    }

    [Fact]
    public void ArcSedTurnsFromTheStartTangentToTheEnd()
    {
      var arc = HostSession.Run("Solve \"Arc SED\" S=0,0,0 E=10,0,0 D=0,1,0");
      Assert.Contains("Arc (A) {0}: 1 item(s)\n  ArcCurve 0,0,0 to 10,", arc);
      Assert.Contains("Radius (R) {0}: 1 item(s)\n  5\n", arc);
    }

    [Fact]
    public void TrimmingShattersCurvesAtTheRegionsEdgeAcrossTheSeam()
    {
      var line = HostSession.Run($"Solve \"Trim with Region\" C=line(-2,2,0;6,2,0) R={Square}");
      Assert.Contains("Inside (Ci) {0}: 1 item(s)\n  LineCurve 0,2,0 to 4,2,0\n", line);
      Assert.Contains("Outside (Co) {0}: 2 item(s)\n  LineCurve -2,2,0 to 0,2,0\n  LineCurve 4,2,0 to 6,2,0\n", line);
      // A closed curve cut twice gives two pieces; the outside one runs across the seam.
      var closed = HostSession.Run($"Solve \"Trim with Region\" C={Square} R=polyline(2,-1,0;6,-1,0;6,5,0;2,5,0;2,-1,0) P=plane(0,0,0)");
      Assert.Contains("Inside (Ci) {0}: 1 item(s)\n  PolylineCurve 2,0,0 4,0,0 4,4,0 2,4,0\n", closed);
      Assert.Contains("Outside (Co) {0}: 1 item(s)\n  PolylineCurve 2,4,0 0,4,0 0,0,0 2,0,0\n", closed);
    }

    [Fact]
    public void CurveLineIntersectionListsEachCrossingOfAClosedCurve()
    {
      Assert.Contains("Params (t) {0}: 2 item(s)\n  0.5\n  2.5\nCount (N) {0}: 1 item(s)\n  2\n",
        HostSession.Run($"Solve \"Curve | Line\" C={Square} L=line(2,-1,0;2,5,0)"));
      Assert.Contains("Points (P) {0}: 2 item(s)\n  5,0,0\n  -5,",
        HostSession.Run("Solve \"Curve | Line\" C=circle(0,0,0;5) L=line(-10,0,0;10,0,0)"));
    }

    [Fact]
    public void AnalysisMeasuresCurvatureAndContainment()
    {
      // A circle of radius 5 curves by 1/5 towards its centre.
      Assert.Contains("Curvature (K) {0}: 1 item(s)\n  -0.108060461173628,-0.168294196961579,0\n",
        HostSession.Run("Solve Curvature C=circle(0,0,0;5) t=1"));
      var inside = HostSession.Run($"Solve \"Point In Curve\" P=1,1,0 C={Square}");
      var onEdge = HostSession.Run($"Solve \"Point In Curve\" P=4,2,0 C={Square}");
      Assert.Contains("Relationship (R) {0}: 1 item(s)\n  2\n", inside);
      Assert.Contains("Relationship (R) {0}: 1 item(s)\n  1\n", onEdge);
      Assert.Contains("Warning: Length factor cannot be smaller than zero.",
        HostSession.Run("Solve \"Evaluate Length\" C=line(0,0,0;10,0,0) L=-1 N=false"));
    }

    [Fact]
    public void AnalysisCutsAPolylineAtItsKinksAndTellsTheSideOfALine()
    {
      // Segments 1, 5 and 2 long: each kink is found from the tangents on either side.
      var segments = HostSession.Run("Solve \"Segment Lengths\" C=polyline(0,0,0;1,0,0;1,5,0;3,5,0)");
      Assert.Contains("Shortest Length (Sl) {0}: 1 item(s)\n  1\n", segments);
      Assert.Contains("Longest Length (Ll) {0}: 1 item(s)\n  5\nLongest Domain (Ld) {0}: 1 item(s)\n  1 To 2\n", segments);
      // A line gives its own plane: left of it is -1, right +1.
      Assert.Contains("Side (S) {0}: 1 item(s)\n  -1\n", HostSession.Run("Solve \"Curve Side\" C=line(0,0,0;10,0,0) P=5,3,0"));
      Assert.Contains("Side (S) {0}: 1 item(s)\n  1\n", HostSession.Run("Solve \"Curve Side\" C=line(0,0,0;10,0,0) P=5,-3,0"));
    }

    [Fact]
    public void SegmentLengthsMeasureThePieceAcrossASmoothSeam()
    {
      // A trapezoid whose seam lies inside its 14 long bottom edge: that edge runs from the last kink (4) over the seam
      // to the first (1).
      Assert.Contains("Longest Length (Ll) {0}: 1 item(s)\n  14\nLongest Domain (Ld) {0}: 1 item(s)\n  4 To 1\n",
        HostSession.Run("Solve \"Segment Lengths\" C=polyline(5,0,0;14,0,0;12,4,0;2,4,0;0,0,0;5,0,0)"));
      // A circle has no kink: one piece, its whole length.
      Assert.Contains("Longest Length (Ll) {0}: 1 item(s)\n  31.41592654\n",
        HostSession.Rounded(HostSession.Run("Solve \"Segment Lengths\" C=circle(0,0,0;5)")));
    }

    [Fact]
    public void SplinesAreKernelWorkAndAnswerNoCurve()
    {
      var run = HostSession.Run("Solve Interpolate \"V=0,0,0;1,1,0;2,0,0\"");
      Assert.Contains("Curve (C): no data", run);
      Assert.Contains("Warning: Curve degree must be higher than zero",
        HostSession.Run("Solve Interpolate \"V=0,0,0;1,1,0;2,0,0\" D=0"));
    }

    [Fact]
    public void UtilJoinsLinesIntoOnePolylineTurningTheSecondRoundReducesAndSmoothsIt()
    {
      Assert.Contains("Curves (C) {0}: 1 item(s)\n  PolylineCurve 10,10,0 10,0,0 0,0,0\n",
        HostSession.Run("Solve \"Join Curves\" \"C=line(10,10,0;10,0,0);line(0,0,0;10,0,0)\""));
      Assert.Contains("Polyline (P) {0}: 1 item(s)\n  PolylineCurve 0,0,0 10,0,0\n",
        HostSession.Run("Solve Reduce P=polyline(0,0,0;5,0.1,0;10,0,0) T=1"));
      // Halfway towards the middle of its neighbours (0,0,0 and 10,0,0).
      Assert.Contains("Polyline (P) {0}: 1 item(s)\n  PolylineCurve 0,0,0 5,2.5,0 10,0,0\n",
        HostSession.Run("Solve \"Smooth Polyline\" P=polyline(0,0,0;5,5,0;10,0,0) S=0.5 T=1"));
      Assert.Contains("Error: Input curve is not a polyline", HostSession.Run("Solve Reduce P=circle(0,0,0;5)"));
    }

    [Fact]
    public void FilletsGiveBackAStraightLineWhole()
    {
      // No corner to round: the line comes back from its own start to its end.
      Assert.Contains("Curve (C) {0}: 1 item(s)\n  PolyCurve of 1 segments 0,0,0 to 10,0,0\n",
        HostSession.Run("Solve Fillet C=line(0,0,0;10,0,0) R=1"));
      Assert.Contains("Curve (C) {0}: 1 item(s)\n  PolyCurve of 1 segments 0,0,0 to 10,0,0\n",
        HostSession.Run("Solve \"Fillet Distance\" C=line(0,0,0;10,0,0) D=1"));
    }

    [Fact]
    public void OffsetPolylineMovesEachEdgeInAndFlagsAnOffsetPastTheMiddle()
    {
      var near = HostSession.Run($"Solve \"Offset Polyline\" \"P=polyline(0,0,0;10,0,0;10,10,0;0,10,0;0,0,0)\" D=1");
      Assert.Contains("Offset (O) {0}: 1 item(s)\n  PolylineCurve 1,1,0 9,1,0 9,9,0 1,9,0 1,1,0\nValid (V) {0}: 1 item(s)\n  True\n", near);
      // Six in from each side of a 10 square crosses the middle: the edges come too close to the square.
      var far = HostSession.Run($"Solve \"Offset Polyline\" \"P=polyline(0,0,0;10,0,0;10,10,0;0,10,0;0,0,0)\" D=6");
      Assert.Contains("Valid (V) {0}: 1 item(s)\n  False\n", far);
    }

    [Fact]
    public void IntersectFindsWhereLinesCross()
    {
      var run = HostSession.Run("Solve \"Multiple Curves\" \"C=line(0,0,0;10,0,0);line(5,-5,0;5,5,0);line(0,2,0;10,2,0)\"");
      Assert.Contains("Points (P) {0}: 2 item(s)\n  5,0,0\n  5,2,0\n", run);
      Assert.Contains("Param A (tA) {0}: 2 item(s)\n  5\n  7\n", run);
      // Two circles in one plane cross where their radical line meets them.
      Assert.Contains("Points (P) {0}: 2 item(s)\n  3,4,0\n  3,-4,0\n", HostSession.Run("Solve \"Curve | Curve\" A=circle(0,0,0;5) B=circle(6,0,0;5)"));
    }
  }
}
