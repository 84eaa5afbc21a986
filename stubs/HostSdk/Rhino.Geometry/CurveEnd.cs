// Stand-in for the host SDK's curve ends.
namespace Rhino.Geometry
{
  public enum CurveEnd
  {
    None = 0,
    Start = 1,
    End = 2,
    Both = 3,
  }
}
