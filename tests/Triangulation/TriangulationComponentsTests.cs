/*
 * Runs each triangulation component through HostSession.Run, which takes a command string and
 * returns the solved output as text, and checks that text with substring assertions. Inputs are
 * written inline as quoted NAME=value arguments: points are separated by semicolons and
 * coordinates by commas. The shared Square and Grid sets fix the point indices that the expected
 * outputs refer to. Most tests check one worked geometric result and then one error, warning or
 * remark. Components are picked by full name, by a short name or by a braced identifier, and
 * output is matched verbatim, so any change in how the host prints trees, curves or numbers breaks
 * these tests.
 */
using System.Linq;
using Xunit;

namespace Tests.Triangulation
{
  /// <summary>Part 014's components, each solved from the host's Solve line on point sets made here, with one mistake each checks for.</summary>
  public class TriangulationComponentsTests
  {
    /// <summary>The four corners and the centre of a 2x2 square.</summary>
    const string Square = "\"P=0,0,0;2,0,0;2,2,0;0,2,0;1,1,0\"";
    /// <summary>A 3x3 grid, row by row.</summary>
    const string Grid = "\"P=0,0,0;1,0,0;2,0,0;0,1,0;1,1,0;2,1,0;0,2,0;1,2,0;2,2,0\"";
    /// <summary>
    /// A plane built from three identical points has no valid orientation, so components given it
    /// have to fall back to a best-fit plane of their points.
    /// </summary>
    const string NullPlane = "\"Pl=plane(0,0,0;0,0,0;0,0,0)\"";

    [Fact]
    public void EveryComponentLoadsFromTheLibrary()
    {
      var list = HostSession.Run("Components");
      // Every library component prints one line ending in this suffix, so the count of 21 catches
      // a component that is missing or listed twice.
      Assert.Equal(21, list.Split('\n').Count(l => l.EndsWith("from Triangulation Components")));
      // Each listing line gives the name, the short name in brackets, the category and the
      // exposure, so these two lines also pin a secondary and a hidden entry.
      Assert.Contains("Voronoi 3D (Voronoi³) Mesh/Triangulation [secondary] from Triangulation Components", list);
      Assert.Contains("IsoVist Ray (IVRay) Intersect/Mathematical [hidden] from Triangulation Components", list);
    }

    [Fact]
    public void DelaunayMeshTriangulatesTheSquareIntoFourFaces()
    {
      // The centre, vertex 4, appears in every face, so the square is cut into a fan of four
      // triangles around it, one per side.
      Assert.Contains("Mesh (5 vertices, 4 faces) v 0,0,0; 2,0,0; 2,2,0; 0,2,0; 1,1,0 f 3,0,4; 3,4,2; 2,4,1; 1,4,0",
        HostSession.Run($"Solve \"Delaunay Mesh\" {Square}"));
      Assert.Contains("Error: Insufficient points for triangulation. You need at least 3.", HostSession.Run("Solve \"Delaunay Mesh\" \"P=0,0,0;2,0,0\""));
      // Points on one line (seen from above) make no triangle.
      Assert.Contains("Warning: Triangulation resulted in an empty mesh", HostSession.Run("Solve Del \"P=0,0,0;1,1,1;2,2,2\""));
    }

    [Fact]
    public void DelaunayEdgesLinkTheCentreToEveryCorner()
    {
      // Each Connectivity branch {0;i} lists the neighbours of point i, and the Edges branch lists
      // each edge once.
      var output = HostSession.Run($"Solve \"Delaunay Edges\" {Square}");
      // Corner 0 links to its two adjacent corners (1 and 3) and to the centre (4); it does not
      // link to the opposite corner 2.
      Assert.Contains("Connectivity (C) {0;0}: 3 item(s)\n  1\n  3\n  4\n", output);
      Assert.Contains("Connectivity (C) {0;4}: 4 item(s)\n  0\n  1\n  2\n  3\n", output);
      // The 8 edges are the square's 4 sides plus the 4 spokes from the centre.
      Assert.Contains("Edges (E) {0}: 8 item(s)\n  0,0,0 to 2,0,0\n  0,0,0 to 0,2,0\n  0,0,0 to 1,1,0\n", output);
      Assert.Contains("Error: Insufficient points for triangulation. You need at least 3.", HostSession.Run("Solve \"Delaunay Edges\" \"P=0,0,0;1,0,0\""));
    }

    [Fact]
    public void ConvexHullOfTheGridIsItsFourCorners()
    {
      var output = HostSession.Run($"Solve \"Convex Hull\" {Grid}");
      // Points on the sides of the grid are left out, so the closed polyline has only the four
      // corners and repeats its first point, 2,0,0, at the end.
      Assert.Contains("Hull (H) {0}: 1 item(s)\n  PolylineCurve 2,0,0 2,2,0 0,2,0 0,0,0 2,0,0\n", output);
      // The indices follow the hull order: (2,0) is index 2, (2,2) is 8, (0,2) is 6 and (0,0) is 0
      // in the row-by-row grid.
      Assert.Contains("Indices (I) {0}: 4 item(s)\n  2\n  8\n  6\n  0\n", output);
      Assert.Contains("Error: Insufficient points for convex diagram. You need at least two.", HostSession.Run("Solve \"Convex Hull\" P=1,1,0"));
    }

    [Fact]
    public void VoronoiCellsOfTheSquareFillTheBoundary()
    {
      var output = HostSession.Run($"Solve Voronoi {Square} \"B=rectangle(-1,-1,0;3,3,0)\"");
      // The cell of point 0 is bounded by the bisector x=1 with point 1, y=1 with point 3 and
      // x+y=1 with the centre, and is clipped by the boundary at -1.
      Assert.Contains("Cells (C) {0}: 5 item(s)\n  PolylineCurve -1,-1,0 1,-1,0 1,0,0 0,1,0 -1,1,0 -1,-1,0\n", output);
      // The centre's cell is the diamond between the four corner bisectors.
      Assert.Contains("  PolylineCurve 0,1,0 1,0,0 2,1,0 1,2,0 0,1,0\n", output);
      // From 20 points on the cells are cut along the Delaunay neighbours: a 5x5 grid gives unit squares.
      var grid = string.Join(";", Enumerable.Range(0, 25).Select(i => $"{i % 5},{i / 5},0"));
      // i%5 and i/5 give x and y row by row, so point 12 at 2,2 gets the unit square from 1.5 to
      // 2.5.
      Assert.Contains("\n  PolylineCurve 1.5,1.5,0 2.5,1.5,0 2.5,2.5,0 1.5,2.5,0 1.5,1.5,0\n", HostSession.Run($"Solve Voronoi \"P={grid}\""));
      // A radius limits each cell to that distance from its point: four sides cut short, joined by four arcs.
      Assert.Contains("PolyCurve of 8 segments -0.66332495807108,-1,0 to -0.66332495807108,-1,0", HostSession.Run("Solve Voronoi \"P=0,0,0;2,0,0;2,2,0;0,2,0\" R=1.2 \"B=rectangle(-1,-1,0;3,3,0)\""));
      // The third point repeats the second; with no boundary given, the cells reach 2 beyond the
      // points' extent, which here gives x from -2 to 4 and y from -2 to 2.
      var duplicate = HostSession.Run("Solve Voronoi \"P=0,0,0;2,0,0;2,0,0\" \"Pl=plane(0,0,0)\"");
      // The duplicate keeps its place in the list as <null>, so outputs still line up with input
      // indices.
      Assert.Contains("Cells (C) {0}: 3 item(s)\n  PolylineCurve -2,2,0 -2,-2,0 1,-2,0 1,2,0 -2,2,0\n  PolylineCurve 4,-2,0 4,2,0 1,2,0 1,-2,0 4,-2,0\n  <null>\n", duplicate);
      Assert.Contains("Warning: 1 duplicate points were found. They will be ignored during the solution.", duplicate);
    }

    [Fact]
    public void WithoutAPlaneThePointsAreMappedOntoTheirBestFitPlane()
    {
      // Points in the world XZ plane: the cells come back in that plane.
      Assert.Contains("Cells (C) {0}: 4 item(s)\n  PolylineCurve -2,0,-2 -2,0,1 1,0,1 1,0,-2 -2,0,-2\n",
        HostSession.Run("Solve Voronoi \"P=0,0,0;2,0,0;0,0,2;2,0,2\""));
      // The mesh vertices keep their XZ coordinates, so the triangulation was done in the fitted
      // plane and mapped back.
      Assert.Contains("Mesh (5 vertices, 4 faces) v 0,0,0; 2,0,0; 2,0,2; 0,0,2; 1,0,1 f ",
        HostSession.Run("Solve \"Delaunay Mesh\" \"P=0,0,0;2,0,0;2,0,2;0,0,2;1,0,1\""));
      // The null plane forces the best-fit fallback, and two identical points cannot define a
      // plane.
      Assert.Contains("Error: The points are coincident; no best-fit plane can be found. Supply a plane",
        HostSession.Run($"Solve QuadTree \"P=1,1,1;1,1,1\" {NullPlane}"));
    }

    [Fact]
    public void ObsoleteVoronoiWithABoxItsPlaneMissesUsesTheBoundingRectangle()
    {
      // The doubled braces in the interpolated string produce a single pair around the identifier.
      // The box spans z from 5 to 6, so it never meets the points' plane at z=0.
      var output = HostSession.Run($"Solve {{EE9261AB-75A4-478f-B483-A50B755B07FD}} \"P=0,0,0;2,0,0;2,2,0;0,2,0\" \"B=box(-1,-1,5;3,3,6)\"");
      // The cell starts at -2, which is 2 beyond the points, rather than at the box's -1, so the
      // box itself was not used for clipping.
      Assert.Contains("Cells (C) {0}: 4 item(s)\n  PolylineCurve -2,-2,0 1,-2,0 1,1,0 -2,1,0 -2,-2,0\n", output);
    }

    [Fact]
    public void VoronoiGroupsSplitEachCellOfTheGenerationBefore()
    {
      var output = HostSession.Run("Solve \"Voronoi Groups\" \"B=rectangle(0,0,0;4,4,0)\" \"G1=1,2,0;3,2,0\" \"G2=0.5,1,0;1.5,3,0;2.5,1,0;3.5,3,0\"");
      // The G1 points split the 4x4 rectangle along their bisector x=2.
      Assert.Contains("Diagram 1 (D1) {0}: 2 item(s)\n  PolylineCurve 0,4,0 0,0,0 2,0,0 2,4,0 0,4,0\n", output);
      // Inside the left half, 0.5,1 and 1.5,3 are split along x+2y=5, which crosses x=0 at y=2.5
      // and x=2 at y=1.5.
      Assert.Contains("Diagram 2 (D2) {0}: 4 item(s)\n  PolylineCurve 0,0,0 2,0,0 2,1.5,0 0,2.5,0 0,0,0\n", output);
      // A rectangle with zero width has no area.
      Assert.Contains("Error: Boundary must have a positive area", HostSession.Run("Solve VorGroup \"B=rectangle(0,0,0;0,4,0)\" G1=1,2,0"));
    }

    [Fact]
    public void Voronoi3DTellsWhichCellsTouchTheBox()
    {
      // The centre of a cube's corners has a cell inside the larger box; making its brep is kernel work.
      var output = HostSession.Run("Solve \"Voronoi 3D\" \"P=0,0,0;2,0,0;0,2,0;2,2,0;0,0,2;2,0,2;0,2,2;2,2,2;1,1,1\" \"B=box(-1,-1,-1;3,3,3)\"");
      // Each of the eight corner points has a cell that reaches the box, so it is True; the
      // centre's cell is enclosed by the others, so it is False.
      Assert.Contains("Boundary (B) {0}: 9 item(s)\n" + string.Concat(Enumerable.Repeat("  True\n", 8)) + "  False\n", output);
      Assert.Contains("Remark: Two coincident points were ignored", HostSession.Run("Solve Voronoi³ \"P=0,0,0;0,0,0;1,1,1\""));
    }

    [Fact]
    public void VoronoiCellIsEmptyWhenTheBoxHoldsNoneOfIt()
    {
      // The cell of 5,5,5 against a neighbour at the origin is the half-space x+y+z>7.5, and the
      // box reaches at most 3, so nothing is left.
      Assert.Contains("Error: Voronoi cell is empty", HostSession.Run("Solve \"Voronoi Cell\" P=5,5,5 N=0,0,0 \"B=box(0,0,0;1,1,1)\""));
      // The only neighbour equals the point, so it is dropped with a warning and no neighbour
      // remains.
      var coincident = HostSession.Run("Solve VCell P=1,1,1 N=1,1,1");
      Assert.Contains("Warning: Coincident point was found at index 0.", coincident);
      Assert.Contains("Error: At least a single valid neighbour must be supplied", coincident);
    }

    [Fact]
    public void FacetDomeCutsOneFacetPerPointFromTheFittedSphere()
    {
      // All five points lie on the unit sphere, so each facet is a cut of that sphere's tangent
      // planes.
      var output = HostSession.Run("Solve \"Facet Dome\" \"P=1,0,0;-1,0,0;0,1,0;0,-1,0;0,0,1\"");
      Assert.Contains("Pattern (P) {0}: 5 item(s)\n", output);
      // The top point's tangent plane z=1, bounded by the four side planes.
      Assert.Contains("  PolylineCurve -1,1,1 -1,-1,1 1,-1,1 1,1,1 -1,1,1\n", output);
      Assert.Contains("Dome (D) {0}: 1 item(s)\n  Sphere surface, centre", output);
      // Three points are one fewer than the minimum of four.
      Assert.Contains("Error: Insufficient points for pattern. You need at least four.", HostSession.Run("Solve Facet \"P=1,0,0;-1,0,0;0,1,0\""));
    }

    [Fact]
    public void QuadTreeSplitsTheGridIntoFourLeaves()
    {
      var output = HostSession.Run($"Solve QuadTree {Grid}");
      // The 2x2 extent is halved into four unit quads, one per output branch.
      Assert.Contains("Quads (Q) {0}: 4 item(s)\n  PolylineCurve 0,0,0 1,0,0 1,1,0 0,1,0 0,0,0\n", output);
      // Branch {0} holds only 0,0,0, so points on the dividing lines at 1 go to the higher quad.
      Assert.Contains("Points (P) {0}: 1 item(s)\n  0,0,0\n", output);
      // Branch {2} is the quad from 1,1 to 2,2, including the centre and its two edge points.
      Assert.Contains("Points (P) {2}: 4 item(s)\n  1,1,0\n  2,1,0\n  1,2,0\n  2,2,0\n", output);
    }

    [Fact]
    public void OcTreeSplitsACubeIntoEightBoxes()
    {
      var output = HostSession.Run("Solve OcTree \"P=0,0,0;2,0,0;0,2,0;0,0,2;2,2,2;1,1,1\"");
      Assert.Contains("Boxes (B) {0}: 8 item(s)\n  Box 0,0,0 to 1,1,1\n", output);
      Assert.Contains("  Box 1,1,1 to 2,2,2\n", output);
      // Branch {4} is the upper box; 1,1,1 lies on every split plane and joins it, listed after
      // 2,2,2 in input order.
      Assert.Contains("Points (P) {4}: 2 item(s)\n  2,2,2\n  1,1,1\n", output);
    }

    [Fact]
    public void Proximity2DFindsTheNearestNeighboursWithinTheRadius()
    {
      var output = HostSession.Run($"Solve \"Proximity 2D\" {Grid} G=2");
      // G=2 keeps two neighbours. The centre, index 4, has four at distance 1 (indices 1, 3, 5 and
      // 7), and the two lowest indices are kept.
      Assert.Contains("Topology (T) {0;4}: 2 item(s)\n  1\n  3\n", output);
      // Corner 8 at 2,2 links to 5 at 2,1 and 7 at 1,2.
      Assert.Contains("Links (L) {0;8}: 2 item(s)\n  2,2,0 to 2,1,0\n  2,2,0 to 1,2,0\n", output);
      // With the upper radius R+ at 1.5, point 2 at x=3 lies 2 away from its nearest point, so it
      // gets no links.
      Assert.Contains("Topology (T) {0;2}: 0 item(s)", HostSession.Run("Solve \"Proximity 2D\" \"P=0,0,0;1,0,0;3,0,0\" R+=1.5"));
      Assert.Contains("no best-fit plane can be found", HostSession.Run($"Solve \"Proximity 2D\" \"P=1,1,1;1,1,1\" {NullPlane}"));
    }

    [Fact]
    public void Proximity3DFindsTheNearestPointInSpace()
    {
      var output = HostSession.Run("Solve \"Proximity 3D\" \"P=0,0,0;1,0,0;0,1,0;0,0,1;5,5,5\" G=1");
      // Point 3 at 0,0,1 is 1 away from index 0.
      Assert.Contains("Topology (T) {0;3}: 1 item(s)\n  0\n", output);
      // Three points are equally near; the lowest index is taken.
      Assert.Contains("Links (L) {0;4}: 1 item(s)\n  5,5,5 to 1,0,0\n", output);
    }

    [Fact]
    public void SmoothMeshMovesInnerVerticesToTheirNeighboursAverage()
    {
      // The centre vertex is raised to z=1, and S=1 makes one smoothing step.
      var output = HostSession.Run("Solve \"Smooth Mesh\" \"M=mesh(0,0,0;1,0,0;2,0,0;0,1,0;1,1,1;2,1,0;0,2,0;1,2,0;2,2,0;f 0,1,4,3;f 1,2,5,4;f 3,4,7,6;f 4,5,8,7)\" S=1");
      // The four neighbours of the centre average to 1,1,0, which flattens it, while the boundary
      // vertices stay where they are.
      Assert.Contains("v 0,0,0; 1,0,0; 2,0,0; 0,1,0; 1,1,0; 2,1,0; 0,2,0; 1,2,0; 2,2,0 f", output);
      // An iteration count of 0 and a limit of 0 each give a separate warning in one run.
      var mistakes = HostSession.Run("Solve MSmooth \"M=mesh(0,0,0;1,0,0;1,1,0;f 0,1,2)\" I=0 L=0");
      Assert.Contains("Warning: Iteration count must be at least 1", mistakes);
      Assert.Contains("Warning: Limit must be omitted or larger than zero", mistakes);
    }

    [Fact]
    public void IsoVistRaysStopAtTheNearestObstacle()
    {
      var output = HostSession.Run("Solve IsoVist \"P=plane(0,0,0)\" N=4 R=10 \"O=line(5,-1,0;5,1,0);mesh(-2,-5,-1;-2,5,-1;-2,5,1;-2,-5,1;f 0,1,2,3)\"");
      // The four rays go to +x, +y, -x and -y. They hit the line at x=5 and the mesh at x=-2, and
      // the misses report the full radius of 10.
      Assert.Contains("Distance (D) {0}: 4 item(s)\n  5\n  10\n  2\n  10\n", output);
      // The index refers to the obstacle list; -1 marks a ray that hit nothing.
      Assert.Contains("Index (I) {0}: 4 item(s)\n  0\n  -1\n  1\n  -1\n", output);
      Assert.Contains("Error: Sampling plane is invalid", HostSession.Run("Solve IVist \"P=plane(0,0,0;0,0,0;0,0,0)\" \"O=line(5,-1,0;5,1,0)\""));
    }

    [Fact]
    public void IsoVistRayReportsTheNearestOfCurvesAndPlanes()
    {
      var output = HostSession.Run("Solve \"IsoVist Ray\" \"S=line(0,0,0;1,0,0)\" R=10 \"O=line(5,-1,0;5,1,0);plane(7,0,0;0,1,0;0,0,1);line(3,-1,0;3,1,0)\"");
      // The line at x=3, obstacle 2, is closer than the line at x=5 and the plane at x=7, even
      // though it comes last in the list.
      Assert.Contains("Point (P) {0}: 1 item(s)\n  3,0,0\nDistance (D) {0}: 1 item(s)\n  3\nIndex (I) {0}: 1 item(s)\n  2\n", output);
      var point = HostSession.Run("Solve IVRay \"S=line(0,0,0;1,0,0)\" O=1,1,0");
      Assert.Contains("Error: Obstacle at index 0 is of an unknown type.", point);
      // With R left out, the distance reported for the ray that hits nothing is 100, and the
      // unknown obstacle does not stop the output.
      Assert.Contains("Distance (D) {0}: 1 item(s)\n  100\n", point);
    }

    [Fact]
    public void SphereFitFindsTheUnitSphere()
    {
      var output = HostSession.Run("Solve \"Sphere Fit\" \"P=1,0,0;-1,0,0;0,1,0;0,-1,0;0,0,1\"");
      // The five points are at distance 1 from the origin, so the fit gives radius 1 about 0,0,0.
      Assert.Contains("Radius (R) {0}: 1 item(s)\n  1\n", output);
      Assert.Contains("Sphere (S) {0}: 1 item(s)\n  Sphere surface, centre 0,0,", output);
      // Four collinear points cannot fix a sphere.
      Assert.Contains("Error: Sphere could not be fitted", HostSession.Run("Solve SFit \"P=0,0,0;1,0,0;2,0,0;3,0,0\""));
    }

    [Fact]
    public void ProjectPointLandsOnTheNearestShape()
    {
      var output = HostSession.Run("Solve \"Project Point\" P=0,0,10 \"G=mesh(-1,-1,0;1,-1,0;1,1,0;-1,1,0;f 0,1,2,3);plane(0,0,5)\"");
      // The point is projected downward, and the plane at z=5, obstacle 1, is reached before the
      // mesh at z=0.
      Assert.Contains("Point (P) {0}: 1 item(s)\n  0,0,5\nIndex (I) {0}: 1 item(s)\n  1\n", output);
      // The line at x=5 is not under the point, so there is no projection: the point is <null> and
      // the index is -1.
      Assert.Contains("Point (P) {0}: 1 item(s)\n  <null>\nIndex (I) {0}: 1 item(s)\n  -1\n", HostSession.Run("Solve \"Project Point\" P=0,0,10 \"G=line(5,-1,5;5,1,5)\""));
      Assert.Contains("Error: Projection direction vector must not be zero-length", HostSession.Run("Solve \"Project Point\" P=0,0,10 D=0,0,0 \"G=plane(0,0,5)\""));
    }

    [Fact]
    public void ObsoleteVoronoiClipsToTheBoxSection()
    {
      var output = HostSession.Run($"Solve {{EE9261AB-75A4-478f-B483-A50B755B07FD}} {Square} \"B=box(-1,-1,-1;3,3,1)\"");
      // This box crosses z=0, so its section, the rectangle from -1 to 3, clips the cells exactly
      // as the rectangle boundary did in the Voronoi test above.
      Assert.Contains("Cells (C) {0}: 5 item(s)\n  PolylineCurve -1,-1,0 1,-1,0 1,0,0 0,1,0 -1,1,0 -1,-1,0\n", output);
    }

    [Fact]
    public void ObsoleteVoronoiGroupsBoundTheFirstGenerationByItsPoints()
    {
      var output = HostSession.Run("Solve {AB454A50-DEBF-46d1-9BD1-82648416A802} \"G1=1,2,0;3,2,0\" \"G2=0.5,1,0;1.5,3,0;2.5,1,0;3.5,3,0\"");
      // With no boundary, the first generation reaches 2 beyond the G1 points: x from -1 to 5 and
      // y from 0 to 4, split at x=2.
      Assert.Contains("Diagram 1 (D1) {0}: 2 item(s)\n  PolylineCurve -1,4,0 -1,0,0 2,0,0 2,4,0 -1,4,0\n", output);
      Assert.Contains("Diagram 2 (D2) {0}: 4 item(s)\n", output);
    }

    [Fact]
    public void ObsoleteIsoVistFlagsHits()
    {
      var output = HostSession.Run("Solve {C08AC8F7-CF90-4cdb-9862-2BA66B8408EF} \"P=plane(0,0,0)\" N=2 R=10 \"O=line(5,-1,0;5,1,0)\"");
      // The Hits output gives a flag per ray in place of an obstacle index: True for the ray
      // stopped at 5, False for the one that ran its full 10.
      Assert.Contains("Distance (D) {0}: 2 item(s)\n  5\n  10\nHits (H) {0}: 2 item(s)\n  True\n  False\n", output);
    }

    [Fact]
    public void ObsoleteIsoVistRayFlagsTheNearestHit()
    {
      var output = HostSession.Run("Solve {769F5B35-1780-4823-B593-118ECC3560E0} \"S=line(0,0,0;1,0,0)\" R=10 \"O=line(5,-1,0;5,1,0);line(3,-1,0;3,1,0)\"");
      // The nearer line at x=3 is reported, and the Hit output only flags that something was hit.
      Assert.Contains("Point (P) {0}: 1 item(s)\n  3,0,0\nDistance (D) {0}: 1 item(s)\n  3\nHit (H) {0}: 1 item(s)\n  True\n", output);
    }
  }
}
