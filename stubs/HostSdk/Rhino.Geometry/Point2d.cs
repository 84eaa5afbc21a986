// Stand-in for the host SDK's 2-D point value.
namespace Rhino.Geometry
{
  public struct Point2d
  {
    public double X, Y;

    public Point2d(double x, double y) { X = x; Y = y; }

    public Point2d(Point3d point) { X = point.X; Y = point.Y; }

    public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);

    public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);

    public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);

    public static Point2d Origin => new Point2d(0, 0);

    public double DistanceTo(Point2d other) => System.Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));

    public static Point2d operator *(Point2d point, double t) => new Point2d(point.X * t, point.Y * t);
  }
}
