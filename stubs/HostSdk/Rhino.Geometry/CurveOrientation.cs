// Stand-in for the host SDK's turning sense of a closed planar curve.
namespace Rhino.Geometry
{
  public enum CurveOrientation
  {
    Undefined = 0,
    Clockwise = -1,
    CounterClockwise = 1,
  }
}
