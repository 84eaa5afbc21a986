// Stand-in for the host SDK's kinds of captured path points.
namespace Rhino.Display
{
  public enum PointType
  {
    MoveTo,
    LineTo,
    BezierTo,
    CloseLoop,
  }
}
