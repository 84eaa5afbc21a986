// Stand-in for the host SDK's NURBS control point: a location and its weight.
namespace Rhino.Geometry
{
  public struct ControlPoint
  {
    public ControlPoint(Point3d pt, double weight) { Location = pt; Weight = weight; }

    public Point3d Location { get; set; }

    public double Weight { get; set; }

    public double X => Location.X;
  }
}
