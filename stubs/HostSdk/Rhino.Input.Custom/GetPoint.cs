// Stand-in for the host SDK's point prompt: the answer is a point typed as x,y,z (or x,y).
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetPoint : GetBaseClass
  {
    Point3d m_point = Point3d.Unset;

    /// <summary>The rubber-band line is drawn from here; this host draws nothing.</summary>
    public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar) { }

    public void EnableDrawLineFromPoint(bool enable) { }

    public GetResult Get()
    {
      while (true)
      {
        var rc = Ask(out var answer);
        if (rc != GetResult.NoResult)
          return rc;
        if (Point3d.TryParse(answer, out m_point))
          return SetResult(GetResult.Point);
        RhinoApp.WriteLine($"\"{answer}\" is no point; type x,y,z.");
      }
    }

    public Point3d Point() => m_point;
  }
}
