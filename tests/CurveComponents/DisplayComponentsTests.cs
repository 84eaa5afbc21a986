using Xunit;

namespace Tests.CurveComponents
{
  /// <summary>Part 004's Display nodes (dimensions, hatches, Make2D), solved from the host's Solve line.</summary>
  public class DisplayComponentsTests
  {
    [Fact]
    public void DimensionsLayOutTheirTextInsideOrBeyondAndCheckTheirFactor()
    {
      // A 10 long line holds its text and arrows in its middle; on a 1 long one the dimension line runs 1.5 past each end.
      var lines = HostSession.Run("Solve \"Line Dimension\" \"L=line(0,0,0;10,0,0);line(0,0,0;1,0,0)\"");
      Assert.Contains("Preview: -1.5,", lines);
      Assert.Contains(" to 10,", lines);
      // Offset 2 from the points, the text centred on the dimension line; baked, the text and the lines go into the document.
      var aligned = HostSession.Run("New", "Solve \"Aligned Dimension\" A=0,0,0 B=10,0,0 O=2 bake", "List");
      Assert.Contains("Preview: 0,0,0 to 10,2.", aligned);
      Assert.Contains("0: TextEntity \"\" \"10.00\" at ", aligned);
      Assert.Contains("1: LineCurve \"\" 0,0,0 to 0,2,0\n", aligned);
      // The reflex angle goes round the other side of the square corner: three quarters of a circle through A, arrows 0.25 wide.
      Assert.Contains("Preview: -4,-4,0 to 4.25,4.25,0", HostSession.Run("Solve \"Angular Dimension\" C=0,0,0 A=4,0,0 B=0,3,0 R=true"));
      Assert.Contains("Warning: Dimension length factor may not be zero or negative",
        HostSession.Run("Solve \"Angular Dimensions (Mesh)\" \"M=mesh(0,0,0;4,0,0;4,3,0;0,3,0;f 0,1,2;f 0,2,3)\" F=0"));
    }

    [Fact]
    public void PatternHatchesHoleTheirBoundariesAndBakeOntoTheDocumentsDefaultPatterns()
    {
      // The circle inside the square is its hole; the triangle bounds a hatch of its own.
      var run = HostSession.Run("New",
        "Solve \"Pattern Hatch\" \"B=polyline(0,0,0;10,0,0;10,10,0;0,10,0;0,0,0);circle(5,5,0;2);polyline(20,0,0;24,0,0;24,4,0;20,0,0)\" P=1 bake",
        "Solve \"Pattern Hatch\" B=circle(0,0,0;2) P=12 bake", "List");
      Assert.Contains("Baked 2 object(s).", run);
      Assert.Contains("Warning: The highest standard pattern index is eight.", run);
      Assert.Contains("0: Hatch \"\" pattern \"Hatch1\" 0,0,0 to 10,10,0, 1 hole(s)\n1: Hatch \"\" pattern \"Hatch1\" 20,0,0 to 24,4,0, 0 hole(s)\n" +
        "2: Hatch \"\" pattern \"Squares\" -2,-2,0 to 2,2,0, 0 hole(s)\n", run);
      Assert.Contains("Error: Scale value may not be less than 1e-6", HostSession.Run("Solve \"Pattern Hatch\" B=circle(0,0,0;2) S=0"));
    }

    [Fact]
    public void Make2DViewsComeFromRectanglesCamerasAndTheDocumentsViewsAndTheDrawingIsKernelWork()
    {
      Assert.Contains("View (V) {0}: 2 item(s)\n  Parallel view from 2,1,0 along 0,0,1\n  Parallel view from 1,1,5 along 0,0,1\n",
        HostSession.Run("Solve \"Make2D Parallel View\" \"P=rectangle(0,0,0;4,2,0);rectangle(0,0,5;2,2,5)\""));
      Assert.Contains("Error: Camera point too close to frame.", HostSession.Run("Solve \"Make2D Perspective View\" C=2,1,0.05 F=rectangle(0,0,0;4,2,0)"));
      var named = HostSession.Run("Solve \"Make2D Rhino View\" \"N=Top;Front\"");
      Assert.Contains("View (V) {0}: 1 item(s)\n  Parallel view from 0,0,100 along 0,0,-1\n", named);
      Assert.Contains("Warning: A view with the name 'Front' could not be found.", named);
      // A new Make2D waits for its Compute (here its Automatic menu item); a point is refused and the drawing is the kernel's.
      Assert.DoesNotContain("Error", HostSession.Run("Solve Make2D G=line(0,0,0;1,1,1) V=view(Top)"));
      Assert.Contains("Warning: Geometry of type Point is not supported for hidden line drawings.\nError: Hidden line drawing failed to compute.",
        HostSession.Run("Solve Make2D \"G=line(0,0,0;1,1,1);1,2,3\" V=view(Top) menu:Automatic"));
    }
  }
}
