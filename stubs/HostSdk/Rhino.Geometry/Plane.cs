// Stand-in for the host SDK's plane value: an origin and three orthonormal axes.
using System;

namespace Rhino.Geometry
{
  public struct Plane
  {
    public Point3d Origin;
    public Vector3d XAxis, YAxis, ZAxis;

    /// <summary>A plane through origin; the X axis along xDirection, the Y axis in the plane of both directions.</summary>
    public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
    {
      Origin = origin;
      XAxis = xDirection;
      XAxis.Unitize();
      YAxis = yDirection - XAxis * (yDirection * XAxis);
      YAxis.Unitize();
      ZAxis = Vector3d.CrossProduct(XAxis, YAxis);
      ZAxis.Unitize();
    }

    /// <summary>A plane through origin square to normal.</summary>
    public Plane(Point3d origin, Vector3d normal)
    {
      Origin = origin;
      ZAxis = normal;
      ZAxis.Unitize();
      XAxis = Math.Abs(ZAxis.Z) < 0.9 ? Vector3d.CrossProduct(Vector3d.ZAxis, ZAxis) : Vector3d.CrossProduct(ZAxis, Vector3d.XAxis);
      if (Math.Abs(ZAxis.Z) >= 0.9)
        XAxis = Vector3d.CrossProduct(Vector3d.YAxis, ZAxis);
      XAxis.Unitize();
      YAxis = Vector3d.CrossProduct(ZAxis, XAxis);
    }

    public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
    public static Plane Unset => new Plane { Origin = Point3d.Unset };

    public bool IsValid => Origin.IsValid && XAxis.Length > 0 && YAxis.Length > 0 && ZAxis.Length > 0;

    public Vector3d Normal => ZAxis;

    public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

    public static bool operator ==(Plane a, Plane b) => a.Origin == b.Origin && a.XAxis == b.XAxis && a.YAxis == b.YAxis && a.ZAxis == b.ZAxis;

    public static bool operator !=(Plane a, Plane b) => !(a == b);

    public override bool Equals(object obj) => obj is Plane p && p == this;

    public override int GetHashCode() => Origin.GetHashCode() ^ ZAxis.GetHashCode();

    /// <summary>The point of the plane closest to testPoint.</summary>
    public Point3d ClosestPoint(Point3d testPoint) => testPoint - ZAxis * ((testPoint - Origin) * ZAxis / (ZAxis * ZAxis));

    public double OriginX { get => Origin.X; set => Origin.X = value; }
    public double OriginY { get => Origin.Y; set => Origin.Y = value; }
    public double OriginZ { get => Origin.Z; set => Origin.Z = value; }

    public bool Translate(Vector3d delta)
    {
      Origin += delta;
      return true;
    }

    /// <summary>Swaps the X and Y axes, turning the normal round.</summary>
    public void Flip()
    {
      var x = XAxis;
      XAxis = YAxis;
      YAxis = x;
      ZAxis = -ZAxis;
    }

    public override string ToString() => $"O({Origin}) Z({ZAxis})";

    /// <summary>The plane coordinates of the point's projection onto the plane.</summary>
    public bool ClosestParameter(Point3d testPoint, out double s, out double t)
    {
      var d = testPoint - Origin;
      s = d * XAxis;
      t = d * YAxis;
      return IsValid;
    }

    /// <summary>Moves the origin and turns the axes (kept unit length) with the transform.</summary>
    public bool Transform(Transform xform)
    {
      var x = Origin + XAxis;
      var y = Origin + YAxis;
      var z = Origin + ZAxis;
      Origin = xform * Origin;
      XAxis = xform * x - Origin;
      YAxis = xform * y - Origin;
      ZAxis = xform * z - Origin;
      return XAxis.Unitize() && YAxis.Unitize() && ZAxis.Unitize();
    }
  
    /// <summary>Signed distance along the normal (positive above the plane).</summary>
    public double DistanceTo(Point3d testPoint) => (testPoint - Origin) * ZAxis / ZAxis.Length;
  }
}
