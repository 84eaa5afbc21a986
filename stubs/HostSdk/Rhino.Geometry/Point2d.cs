// Stand-in for the host SDK's 2-D point value.
namespace Rhino.Geometry
{
  public struct Point2d
  {
    public double X, Y;

    /// <summary>X at index 0, Y at index 1.</summary>
    public double this[int index]
    {
      get => index == 0 ? X : index == 1 ? Y : throw new System.IndexOutOfRangeException();
      set { if (index == 0) X = value; else if (index == 1) Y = value; else throw new System.IndexOutOfRangeException(); }
    }

    /// <summary>Moves the point by the transform (as a point at z 0, keeping x and y; a projective w divides them).</summary>
    public void Transform(Transform xform)
    {
      var w = xform.M30 * X + xform.M31 * Y + xform.M33;
      var x = xform.M00 * X + xform.M01 * Y + xform.M03;
      var y = xform.M10 * X + xform.M11 * Y + xform.M13;
      X = w != 0 ? x / w : x;
      Y = w != 0 ? y / w : y;
    }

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
