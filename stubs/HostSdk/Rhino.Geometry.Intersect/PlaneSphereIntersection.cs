// Stand-in for the host SDK's kinds of plane/sphere meetings.
namespace Rhino.Geometry.Intersect
{
  public enum PlaneSphereIntersection
  {
    None = 0,
    Point = 1,
    Circle = 2,
  }
}
