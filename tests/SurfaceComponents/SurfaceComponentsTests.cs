/*
 * Solves each surface component from a Solve line whose inputs are shapes written as mesh, plane,
 * circle or polyline text, and checks the printed outputs, warnings and errors. The cube and strip
 * fix the numbers: planes cut the 2-unit cube into squares at known heights, and rays against the
 * roof give the counts and weights traced below.
 */
using System.Linq;
using Xunit;

namespace Tests.SurfaceComponents
{
  /// <summary>Part 025's components, each solved from the host's Solve line on shapes made here, with one mistake each checks for.</summary>
  public class SurfaceComponentsTests
  {
    /// <summary>A 2x2x2 box of six quads.</summary>
    const string Cube = "mesh(0,0,0;2,0,0;2,2,0;0,2,0;0,0,2;2,0,2;2,2,2;0,2,2;f 0,3,2,1;f 4,5,6,7;f 0,1,5,4;f 1,2,6,5;f 2,3,7,6;f 3,0,4,7)";
    /// <summary>A 2x1 strip of two quads in the XY plane.</summary>
    const string Strip = "mesh(0,0,0;1,0,0;2,0,0;0,1,0;1,1,0;2,1,0;f 0,1,4,3;f 1,2,5,4)";
    /// <summary>A roof over the strip's x = 0 edge, at height 1.</summary>
    const string Roof = "mesh(-0.5,-0.5,1;0.5,-0.5,1;0.5,1.5,1;-0.5,1.5,1;f 0,1,2,3)";
    /// <summary>
    /// The two contour components are solved by id rather than by name.
    /// </summary>
    const string Contour = "{3B112FB6-3EBA-42d2-BA75-0F903C18FAAB}";
    const string CurveContour = "{88CFF285-7F5E-41b3-96D5-9588FF9A52B1}";

    [Fact]
    public void EveryObjectLoadsFromTheLibrary()
    {
      var list = HostSession.Run("Components");
      // Ten listed objects end with the library's name; the hidden Loft Options is one of them.
      Assert.Equal(10, list.Split('\n').Count(l => l.EndsWith("from SurfaceComponents")));
      Assert.Contains("Loft Options (Loft) Surface/Util [hidden] from SurfaceComponents", list);
    }

    [Fact]
    public void MeshPlaneSectionsTheBoxIntoOneClosedSquare()
    {
      // The plane at z = 1 crosses the cube's four side faces in a closed 2 by 2 square.
      Assert.Contains("Curves (C) {0}: 1 item(s)\n  PolylineCurve 0,0,1 2,0,1 2,2,1 0,2,1 0,0,1\n",
        HostSession.Run($"Solve \"Mesh | Plane\" \"M={Cube}\" \"P=plane(0,0,1)\""));
      // A plane at z = 5 lies above the 2-unit cube, so there is no curve.
      Assert.Contains("Curves (C): no data", HostSession.Run($"Solve \"Mesh | Plane\" \"M={Cube}\" \"P=plane(0,0,5)\""));
    }

    [Fact]
    public void ContourStepsThroughTheBoxFromBottomToBelowTheTop()
    {
      // Steps of 0.5 from z = 0 give branches 0 to 3 at z = 0, 0.5, 1 and 1.5; z = 2, the top
      // face, would be branch 4, which is absent.
      var output = HostSession.Run($"Solve {Contour} \"S={Cube}\" P=0,0,0 N=0,0,1 D=0.5");
      Assert.Contains("Contours (C) {0;1}: 1 item(s)\n  PolylineCurve 0,0,0.5 2,0,0.5 2,2,0.5 0,2,0.5 0,0,0.5\n", output);
      Assert.Contains("Contours (C) {0;3}: 1 item(s)\n  PolylineCurve 0,0,1.5 2,0,1.5 2,2,1.5 0,2,1.5 0,0,1.5\n", output);
      Assert.DoesNotContain("{0;4}", output);
      Assert.Contains("Warning: Normal direction vector cannot be zero-length", HostSession.Run($"Solve {Contour} \"S={Cube}\" P=0,0,0 N=0,0,0 D=0.5"));
    }

    [Fact]
    public void ContourExCutsAtEachOffset()
    {
      // Offsets 0.5 and 1.5 give branches 0 and 1.
      var output = HostSession.Run($"Solve \"Contour (ex)\" \"S={Cube}\" \"O=0.5;1.5\"");
      Assert.Contains("Contours (C) {0;0}: 1 item(s)\n  PolylineCurve 0,0,0.5 ", output);
      Assert.Contains("Contours (C) {0;1}: 1 item(s)\n  PolylineCurve 0,0,1.5 ", output);
    }

    [Fact]
    public void CurveContourFindsWherePlanesCrossACircle()
    {
      var output = HostSession.Run($"Solve {CurveContour} \"C=circle(0,0,0;10)\" P=0,0,0 N=1,0,0 D=5");
      // Planes normal to x, 5 apart, meet the radius-10 circle; branch 1 holds x = -5, met at y =
      // 10 sin 120°, about 8.660254.
      Assert.Contains("Contours (C) {0;1}: 2 item(s)\n  -5,8.660254038,0\n", HostSession.Rounded(output));
      // Branch 3 is x = 5, met at parameters π/3 and 5π/3.
      Assert.Contains("Parameters (t) {0;3}: 2 item(s)\n  1.0471975511966\n  5.23598775598299\n", output);
      Assert.Contains("Warning: Contour distance must be larger than the document absolute tolerance",
        HostSession.Run($"Solve {CurveContour} \"C=circle(0,0,0;10)\" P=0,0,0 N=1,0,0 D=0"));
    }

    [Fact]
    public void OcclusionCountsTheRaysTheRoofBlocks()
    {
      // The samples are at x = 0 and x = 2; the roof covers only x from -0.5 to 0.5, at z = 1.
      var output = HostSession.Run($"Solve Occlusion \"S=0,0,0;2,0,0\" \"O={Roof}\" \"R=0,0,-1;1,0,0\"");
      Assert.Contains("Hits (H) {0}: 2 item(s)\n  1\n  0\n", output);
      // Only the first sample's (0,0,-1) ray is blocked, and the roof lies above that sample, so
      // that ray is traced against its vector, upward.
      Assert.Contains("Occlusion (O) {0;0}: 2 item(s)\n  True\n  False\n", output);
    }

    [Fact]
    public void ExposureWeighsUnblockedRaysByTheirAngle()
    {
      var output = HostSession.Run($"Solve Exposure \"S={Strip}\" \"O={Roof}\" \"R=0,0,-1;1,0,-1\" L=true");
      // For the strip's first three vertices: at x = 0 the vertical ray hits the roof and the
      // slanted one passes, giving 0.7071; at x = 1 the slanted ray reaches z = 1 at x = 0, under
      // the roof, leaving 1; at x = 2 both pass, giving 1 + 0.7071.
      Assert.Contains("Exposure (E) {0}: 6 item(s)\n  0.7071067812\n  1\n  1.707106781\n", HostSession.Rounded(output));
      // One ray with two exposure values is refused.
      Assert.Contains("Error: You need to supply the same number of exposure values and rays",
        HostSession.Run($"Solve Exposure \"S={Strip}\" \"R=0,0,-1\" \"E=1;2\""));
    }

    [Fact]
    public void SurfacesFromPointsAndEdgesAreTheKernelsWork()
    {
      Assert.Contains("Surface (S) {0}: 1 item(s)\n  <null>", HostSession.Run("Solve \"4Point Surface\" A=0,0,0 B=1,0,0 C=1,1,0 D=0,1,0"));
      Assert.Contains("Warning: Planar surface routine returned no results", HostSession.Run("Solve \"Boundary Surfaces\" \"E=polyline(0,0,0;1,0,0;1,1,0;0,0,0)\""));
      // Four points with a UCount of 2 give no fitted surface.
      Assert.Contains("Error: Surface could not be fitted", HostSession.Run("Solve \"Surface From Points\" \"P=0,0,0;1,0,0;0,1,0;1,1,0\" U=2"));
      // Three points cannot be split into rows of 2.
      Assert.Contains("Error: The UCount value is not valid for this amount of points.", HostSession.Run("Solve \"Surface From Points\" \"P=0,0,0;1,0,0;0,1,0\" U=2"));
    }
  }
}
