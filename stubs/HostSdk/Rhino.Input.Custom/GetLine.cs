// Stand-in for the host SDK's line prompt: the line's start and end, each typed as a point.
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetLine
  {
    /// <summary>The prompt's other ways of making a line (both sides, normal, angled...) need a mouse: points are typed here.</summary>
    public void EnableAllVariations(bool enable) { }

    /// <summary>The line from the two points typed; Cancel (or Enter) at either ends it with that result.</summary>
    public Result Get(out Line line)
    {
      line = Line.Unset;
      var rc = RhinoGet.GetPoint("Start of line", false, out var start);
      if (rc != Result.Success)
        return rc;
      rc = RhinoGet.GetPoint("End of line", false, out var end);
      if (rc != Result.Success)
        return rc;
      line = new Line(start, end);
      return Result.Success;
    }
  }
}
