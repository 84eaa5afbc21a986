// Stand-in for the host SDK's circle value: a plane (origin at the centre) and a radius.
using System;

namespace Rhino.Geometry
{
  public struct Circle
  {
    public Plane Plane;
    public double Radius;

    public Circle(Plane plane, double radius) { Plane = plane; Radius = radius; }

    /// <summary>The circle an arc lies on.</summary>
    public Circle(Arc arc) : this(arc.Plane, arc.Radius) { }

    /// <summary>A circle in the world XY plane moved to center.</summary>
    public Circle(Point3d center, double radius) : this(new Plane(center, Vector3d.XAxis, Vector3d.YAxis), radius) { }

    /// <summary>The circle through three points; unset when they lie on one line.</summary>
    public Circle(Point3d point1, Point3d point2, Point3d point3) : this(Plane.Unset, RhinoMath.UnsetValue)
    {
      var arc = new Arc(point1, point2, point3);
      if (arc.IsValid)
      {
        Plane = arc.Plane;
        Radius = arc.Radius;
      }
    }

    /// <summary>The circle through startPoint, tangent there to tangentAtP, and through pointOnCircle (starting at startPoint).</summary>
    public Circle(Point3d startPoint, Vector3d tangentAtP, Point3d pointOnCircle) : this(Plane.Unset, RhinoMath.UnsetValue)
    {
      if (TryTangentPlane(startPoint, tangentAtP, pointOnCircle, out var plane, out var radius))
      {
        Plane = plane;
        Radius = radius;
      }
    }

    /// <summary>The plane (centre, X towards start, Y along the tangent) and radius of the circle through start with that tangent and through end.</summary>
    internal static bool TryTangentPlane(Point3d start, Vector3d tangent, Point3d end, out Plane plane, out double radius)
    {
      plane = Plane.Unset;
      radius = RhinoMath.UnsetValue;
      var t = tangent;
      var d = end - start;
      if (!t.Unitize())
        return false;
      var y = d - t * (d * t);
      if (y.Length <= RhinoMath.ZeroTolerance * Math.Max(1, d.Length))
        return false;
      y.Unitize();
      radius = (d * d) / (2 * (d * y));
      var center = start + y * radius;
      plane = new Plane(center, -y, t);
      return true;
    }

    public Vector3d Normal => Plane.ZAxis;

    /// <summary>The point of the circle closest to testPoint (its start when testPoint is on the axis).</summary>
    public Point3d ClosestPoint(Point3d testPoint)
    {
      var v = testPoint - Plane.Origin;
      v -= Plane.ZAxis * (v * Plane.ZAxis);
      return v.Unitize() ? Plane.Origin + v * Radius : PointAt(0);
    }

    /// <summary>A circle in plane moved to center.</summary>
    public Circle(Plane plane, Point3d center, double radius) : this(plane, radius) { Plane.Origin = center; }

    /// <summary>Circles tangent to two free curves are kernel work: unset, as a failed fit.</summary>
    public static Circle TryFitCircleTTT(Curve c1, Curve c2, Curve c3, double t1, double t2, double t3) => Unset;

    public static Circle TryFitCircleTT(Curve c1, Curve c2, double t1, double t2) => Unset;

    public static Circle Unset => new Circle { Plane = Plane.Unset, Radius = RhinoMath.UnsetValue };

    public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0;

    public Point3d Center { get => Plane.Origin; set => Plane.Origin = value; }

    public double Circumference => 2 * Math.PI * Radius;

    /// <summary>The point at an angle from the plane's X axis (radians).</summary>
    public Point3d PointAt(double t) => Plane.Origin + Plane.XAxis * (Radius * Math.Cos(t)) + Plane.YAxis * (Radius * Math.Sin(t));
  }
}
