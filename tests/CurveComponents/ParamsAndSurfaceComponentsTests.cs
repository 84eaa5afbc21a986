using Xunit;

namespace Tests.CurveComponents
{
  /// <summary>Part 004's Params/Util nodes (contextual parameters, Context Print and Bake) and Surface/Util nodes (brep edges, angled extrusion), solved from the host's Solve line.</summary>
  public class ParamsAndSurfaceComponentsTests
  {
    [Fact]
    public void ContextualParametersAskForTheirValuesAndTheContextComponentsPrintAndBake()
    {
      // Text that is no number is asked again; Enter with no value cancels the play.
      Assert.Contains("Get Number: abc\nType a number.\nGet Number: 7\nGet Number (Get Number) {0}: 1 item(s)\n  7\n", HostSession.Run("Solve \"Get Number\"", "abc", "7"));
      Assert.Contains("Solve: Cancel", HostSession.Run("Solve \"Get Number\"", ""));
      Assert.Contains("Get Line (Get Line) {0}: 1 item(s)\n  0,0,0 to 1,1,0\n", HostSession.Run("Solve \"Get Line\"", "0,0,0", "1,1,0"));
      var played = HostSession.Run("New", "Solve \"Context Print\" \"Tx=a;b|c\" play", "Solve \"Context Bake\" \"Geometry=line(0,0,0;1,0,0);2,2,2\" play", "List");
      Assert.Contains("play\na\nb\nc\n", played);
      Assert.Contains("0: LineCurve \"\" 0,0,0 to 1,0,0\n1: Point \"\" 2,2,2\n2 object(s).", played);
    }

    [Fact]
    public void EdgeFiltersNeedBrepsWhichAreKernelWorkAndAngledExtrusionsCheckTheirPolyline()
    {
      Assert.Contains("Error: Data conversion failed from Box to Brep (Brep)", HostSession.Run("Solve \"Edges from Length\" B=box(0,0,0;1,1,1)"));
      // Four angles for the square; the second branch's three are one short. The side faces (surfaces through four corners) are kernel work: none.
      var square = "polyline(0,0,0;4,0,0;4,4,0;0,4,0;0,0,0)";
      Assert.Contains("Error: Object reference not set to an instance of an object\nError: The angles array must contain one value per polyline segment.",
        HostSession.Run($"Solve \"Extrude Angled\" \"P={square};{square}\" \"A=1;1;1;1|1;1;1\""));
      Assert.Contains("Error: Polyline must be closed", HostSession.Run("Solve \"Extrude Angled\" P=polyline(0,0,0;4,0,0;4,4,0) \"A=1;1\""));
      // A triangle finds its plane and, like the square, gets as far as the side faces.
      Assert.Contains("Error: Object reference not set to an instance of an object", HostSession.Run("Solve \"Extrude Angled\" P=polyline(0,0,0;4,0,0;0,4,0;0,0,0) \"A=1;1;1\""));
    }
  }
}
