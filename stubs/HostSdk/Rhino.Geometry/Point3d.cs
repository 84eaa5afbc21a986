// Stand-in for the host SDK's 3-D point (double precision).
using System;

namespace Rhino.Geometry
{
  public struct Point3d
  {
    public double X, Y, Z;

    public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

    public Point3d(Point3f point) : this(point.X, point.Y, point.Z) { }

    public Point3d(Vector3d vector) : this(vector.X, vector.Y, vector.Z) { }

    /// <summary>0 is X, 1 is Y, 2 is Z.</summary>
    public double this[int index]
    {
      get => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new IndexOutOfRangeException();
      set
      {
        if (index == 0) X = value;
        else if (index == 1) Y = value;
        else if (index == 2) Z = value;
        else throw new IndexOutOfRangeException();
      }
    }

    public static Point3d Origin => new Point3d(0, 0, 0);

    public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

    /// <summary>Reads "x,y,z" (or "x,y", z being 0) in the invariant culture.</summary>
    public static bool TryParse(string input, out Point3d result)
    {
      result = Unset;
      var parts = (input ?? "").Split(',');
      var values = new double[3];
      if (parts.Length < 2 || parts.Length > 3)
        return false;
      for (int i = 0; i < parts.Length; i++)
        if (!double.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out values[i]))
          return false;
      result = new Point3d(values[0], values[1], values[2]);
      return true;
    }

    public void Transform(Transform xform) => this = xform * this;

    public double DistanceTo(Point3d other) => (this - other).Length;

    public double DistanceToSquared(Point3d other) => (this - other) * (this - other);

    public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
    public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
    public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Point3d operator -(Point3d p) => new Point3d(-p.X, -p.Y, -p.Z);
    public static Point3d operator *(Point3d p, double t) => new Point3d(p.X * t, p.Y * t, p.Z * t);
    public static Point3d operator *(double t, Point3d p) => p * t;
    public static Point3d operator /(Point3d p, double t) => new Point3d(p.X / t, p.Y / t, p.Z / t);
    public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Point3d a, Point3d b) => !(a == b);
    public static implicit operator Point3d(Point3f p) => new Point3d(p);
    public static explicit operator Vector3d(Point3d p) => new Vector3d(p.X, p.Y, p.Z);

    public override bool Equals(object obj) => obj is Point3d p && p == this;
    public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() * 7 ^ Z.GetHashCode() * 13;
    public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
  }
}
