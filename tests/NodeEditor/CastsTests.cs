/*
 * Casts are called straight on fresh parameter instances and goo values, checking both the cast
 * result and the parameter's runtime messages. The last test runs the same casts through
 * HostSession.Run: values typed at the Solve line reach a component only through its input's cast.
 * A failing cast leaves that input empty and adds its error and warning to the output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace Tests.NodeEditor
{
  /// <summary>The goo casts the components' inputs rest on: each value goes through the input parameter's own cast.</summary>
  public class CastsTests
  {
    [Fact]
    public void TextCastsToNumbersIntegersAndBooleansOrFails()
    {
      Assert.Equal(2.5, new Param_Number().Cast("2.5").Value);
      Assert.Equal(4, new Param_Integer().Cast("4").Value);
      // 2.6 rounds to the integer 3.
      Assert.Equal(3, new Param_Integer().Cast(2.6).Value);
      Assert.True(new Param_Boolean().Cast("yes").Value);
      var number = new Param_Number();
      // A failed cast returns null and records exactly one error on that parameter.
      Assert.Null(number.Cast("ten"));
      Assert.Equal("Data conversion failed from String to Number", Assert.Single(number.RuntimeMessages(GH_RuntimeMessageLevel.Error)));
    }

    [Fact]
    public void PointsAndVectorsCastBothWays()
    {
      Assert.Equal(new Vector3d(1, 2, 3), new Param_Vector().Cast(new GH_Point(new Point3d(1, 2, 3))).Value);
      Assert.Equal(new Point3d(1, 2, 3), new Param_Point().Cast("{1, 2, 3}").Value);
      // CastTo reports success and writes the vector's coordinates into the point.
      Assert.True(new GH_Vector(new Vector3d(4, 5, 6)).CastTo(out Point3d point));
      Assert.Equal(new Point3d(4, 5, 6), point);
    }

    [Fact]
    public void LinesBecomeCurvesAndTwoPointPolylinesLines()
    {
      var curve = new Param_Curve().Cast(new Line(new Point3d(0, 0, 0), new Point3d(3, 4, 0))).Value;
      // A 3-4-5 triangle: the line from the origin to (3,4,0) has length 5.
      Assert.Equal(5, curve.GetLength());
      var line = new Param_Line().Cast(new PolylineCurve(new[] { new Point3d(1, 0, 0), new Point3d(1, 1, 0) })).Value;
      Assert.Equal(new Point3d(1, 1, 0), line.To);
      // Three points cannot become a line, so the cast gives null.
      Assert.Null(new Param_Line().Cast(new PolylineCurve(new[] { Point3d.Origin, new Point3d(1, 0, 0), new Point3d(1, 1, 0) })));
    }

    [Fact]
    public void IntervalsAndColoursFromNumbersAndText()
    {
      // A single number becomes the interval between 0 and it, ordered low to high.
      Assert.Equal(new Interval(-2, 0), new Param_Interval().Cast(-2.0).Value);
      Assert.Equal(new Interval(1, 5), new Param_Interval().Cast("1 To 5").Value);
      Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0), new Param_Colour().Cast("255,0,0").Value);
      // A channel above 255 fails the colour cast.
      Assert.Null(new Param_Colour().Cast("300,0,0"));
    }

    [Fact]
    public void HostValuesGoThroughTheInputsCast()
    {
      // "5" arrives as an integer and the Length input takes it as a number; "abc" fails its cast and the input stays empty.
      var output = HostSession.Run("Solve DivLength C=line(0,0,0;10,0,0) L=5", "Solve DivLength C=line(0,0,0;10,0,0) L=abc", "Solve Divide C=3,4,5", "Solve Divide C=line(0,0,0;10,0,0) N=many");
      Assert.Contains("Points (P) {0}: 3 item(s)\n  0,0,0\n  5,0,0\n  10,0,0\n", output);
      Assert.Contains("Error: Data conversion failed from String to Number (Length)", output);
      Assert.Contains("Warning: Input parameter L failed to collect data", output);
      // A point typed as the curve fails its cast too.
      Assert.Contains("Error: Data conversion failed from Point3d to Curve (Curve)", output);
      // A value that fails its cast does not fall back on the input's default (a count of 10).
      Assert.Contains("Error: Data conversion failed from String to Integer (Count)\nWarning: Input parameter N failed to collect data", output);
    }
  }
}
