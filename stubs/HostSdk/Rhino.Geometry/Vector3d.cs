// Stand-in for the host SDK's 3-D vector (double precision).
using System;

namespace Rhino.Geometry
{
  public struct Vector3d
  {
    public double X, Y, Z;

    public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

    public Vector3d(Point3d point) { X = point.X; Y = point.Y; Z = point.Z; }

    public static Point3d operator +(Vector3d v, Point3d p) => p + v;

    public static Vector3d Zero => new Vector3d(0, 0, 0);
    public static Vector3d XAxis => new Vector3d(1, 0, 0);
    public static Vector3d YAxis => new Vector3d(0, 1, 0);
    public static Vector3d ZAxis => new Vector3d(0, 0, 1);

    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

    public bool IsZero => X == 0 && Y == 0 && Z == 0;

    public void Transform(Transform transformation) => this = transformation * this;

    public bool Unitize()
    {
      var length = Length;
      if (length == 0 || !RhinoMath.IsValidDouble(length))
        return false;
      X /= length; Y /= length; Z /= length;
      return true;
    }

    /// <summary>1 when parallel, -1 when antiparallel, 0 otherwise (within one degree).</summary>
    public int IsParallelTo(Vector3d other) => IsParallelTo(other, Math.PI / 180);

    public int IsParallelTo(Vector3d other, double angleTolerance)
    {
      var lengths = Length * other.Length;
      if (lengths == 0)
        return 0;
      var cos = (this * other) / lengths;
      return cos >= Math.Cos(angleTolerance) ? 1 : cos <= -Math.Cos(angleTolerance) ? -1 : 0;
    }

    /// <summary>Turns the vector by angleRadians about rotationAxis (right hand rule).</summary>
    public bool Rotate(double angleRadians, Vector3d rotationAxis)
    {
      var k = rotationAxis;
      if (!k.Unitize())
        return false;
      double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
      this = this * c + CrossProduct(k, this) * s + k * ((k * this) * (1 - c));
      return true;
    }

    /// <summary>Sets this vector to one perpendicular to other (of the same length as other); false on a zero vector.</summary>
    public bool PerpendicularTo(Vector3d other)
    {
      if (other.IsZero)
        return false;
      double ax = Math.Abs(other.X), ay = Math.Abs(other.Y), az = Math.Abs(other.Z);
      if (ax <= ay && ax <= az)
        this = new Vector3d(0, -other.Z, other.Y);
      else if (ay <= az)
        this = new Vector3d(-other.Z, 0, other.X);
      else
        this = new Vector3d(-other.Y, other.X, 0);
      return true;
    }

    public double SquareLength => X * X + Y * Y + Z * Z;

    public static Vector3d CrossProduct(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
    public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.X * t, a.Y * t, a.Z * t);

    /// <summary>The dot product.</summary>
    public static double Multiply(Vector3d vector1, Vector3d vector2) => vector1 * vector2;

    public static Vector3d Multiply(double t, Vector3d vector) => vector * t;
    public static Vector3d operator *(double t, Vector3d a) => a * t;
    public static Vector3d operator /(Vector3d a, double t) => new Vector3d(a.X / t, a.Y / t, a.Z / t);
    /// <summary>The dot product.</summary>
    public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
    public static implicit operator Vector3d(Vector3f v) => new Vector3d(v.X, v.Y, v.Z);

    public override bool Equals(object obj) => obj is Vector3d v && v == this;
    public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() * 7 ^ Z.GetHashCode() * 13;
    public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");

    public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

    /// <summary>The largest of the coordinates' absolute values.</summary>
    public double MaximumCoordinate => Math.Max(Math.Abs(X), Math.Max(Math.Abs(Y), Math.Abs(Z)));

    /// <summary>The angle (0 to pi) between two vectors; unset when either is zero.</summary>
    /// <summary>The angle from a to b turning about the normal (0 to 2π), both seen in the plane of the normal.</summary>
    public static double VectorAngle(Vector3d a, Vector3d b, Vector3d normal)
    {
      var plane = new Plane(Point3d.Origin, normal);
      var angle = System.Math.Atan2(b * plane.YAxis, b * plane.XAxis) - System.Math.Atan2(a * plane.YAxis, a * plane.XAxis);
      return angle < 0 ? angle + 2 * System.Math.PI : angle;
    }

    public static double VectorAngle(Vector3d a, Vector3d b)
    {
      if (!a.Unitize() || !b.Unitize())
        return RhinoMath.UnsetValue;
      return Math.Acos(Math.Max(-1, Math.Min(1, a * b)));
    }

    public bool IsPerpendicularTo(Vector3d other, double angleTolerance)
    {
      var a = this; var b = other;
      if (!a.Unitize() || !b.Unitize())
        return false;
      return Math.Abs(a * b) <= Math.Sin(angleTolerance);
    }

    public Vector3d(Vector3d vector) { X = vector.X; Y = vector.Y; Z = vector.Z; }

    /// <summary>The angle (0 to 2 pi) turning a onto b counter-clockwise about the plane's normal, both seen in the plane.</summary>
    public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
    {
      double ax = a * plane.XAxis, ay = a * plane.YAxis, bx = b * plane.XAxis, by = b * plane.YAxis;
      if ((ax == 0 && ay == 0) || (bx == 0 && by == 0))
        return RhinoMath.UnsetValue;
      var angle = Math.Atan2(by, bx) - Math.Atan2(ay, ax);
      return angle < 0 ? angle + 2 * Math.PI : angle;
    }
  
    public Vector3d(Vector3f vector) { X = vector.X; Y = vector.Y; Z = vector.Z; }

    /// <summary>True when every coordinate is within 1e-12 of zero.</summary>
    public bool IsTiny() => IsTiny(1e-12);

    public bool IsTiny(double tolerance) => Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;

    /// <summary>Flips the vector in place.</summary>
    public bool Reverse()
    {
      X = -X; Y = -Y; Z = -Z;
      return true;
    }
  }
}
