// Stand-in for the host SDK's kinds of line/sphere meetings.
namespace Rhino.Geometry.Intersect
{
  public enum LineSphereIntersection
  {
    None = 0,
    Single = 1,
    Multiple = 2,
  }
}
