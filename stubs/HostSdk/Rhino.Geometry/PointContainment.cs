// Stand-in for the host SDK's answer to whether a closed curve holds a point.
namespace Rhino.Geometry
{
  public enum PointContainment
  {
    Unset = 0,
    Inside = 1,
    Outside = 2,
    Coincident = 3,
  }
}
