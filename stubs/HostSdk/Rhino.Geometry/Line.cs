// Stand-in for the host SDK's line segment value.
namespace Rhino.Geometry
{
  public struct Line
  {
    public Point3d From, To;

    public Line(Point3d from, Point3d to) { From = from; To = to; }

    public double Length => From.DistanceTo(To);

    public Vector3d Direction => To - From;

    public Point3d PointAt(double t) => From + (To - From) * t;
  }
}
