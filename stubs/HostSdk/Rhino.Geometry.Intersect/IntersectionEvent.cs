// Stand-in for the host SDK's intersection event: where two objects meet, with the parameters on each.
using Rhino.Geometry;

namespace Rhino.Geometry.Intersect
{
  public class IntersectionEvent
  {
    public bool IsPoint => true;
    public bool IsOverlap => false;
    public Point3d PointA { get; internal set; }
    public Point3d PointB { get; internal set; }
    public double ParameterA { get; internal set; }
  }
}
