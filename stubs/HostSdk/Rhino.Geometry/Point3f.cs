// Stand-in for the host SDK's 3-D point (single precision), as mesh vertices hold it.
using System;

namespace Rhino.Geometry
{
  public struct Point3f
  {
    public float X, Y, Z;

    public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }

    public static Point3f operator +(Point3f a, Point3f b) => new Point3f(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static explicit operator Vector3f(Point3f p) => new Vector3f(p.X, p.Y, p.Z);

    public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
  }
}
