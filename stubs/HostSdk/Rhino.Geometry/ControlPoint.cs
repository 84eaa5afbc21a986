// Stand-in for the host SDK's NURBS control point: a location (its weight is not called here).
namespace Rhino.Geometry
{
  public struct ControlPoint
  {
    public Point3d Location { get; set; }
  }
}
