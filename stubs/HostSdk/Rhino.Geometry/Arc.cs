// Stand-in for the host SDK's arc value: a plane (origin at the centre, X towards the start), a radius and an angle.
using System;

namespace Rhino.Geometry
{
  public struct Arc
  {
    public Plane Plane;
    public double Radius;
    public double Angle;

    /// <summary>The arc from startPoint through pointOnInterior to endPoint.</summary>
    public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
    {
      Vector3d u = pointOnInterior - startPoint, v = endPoint - startPoint, w = Vector3d.CrossProduct(u, v);
      double w2 = w * w;
      if (w2 <= 0)
      {
        Plane = Plane.Unset;
        Radius = Angle = RhinoMath.UnsetValue;
        return;
      }
      var center = startPoint + (Vector3d.CrossProduct(v, w) * (u * u) + Vector3d.CrossProduct(w, u) * (v * v)) / (2 * w2);
      var x = startPoint - center;
      Plane = new Plane(center, x, Vector3d.CrossProduct(w, x));
      Radius = x.Length;
      var e = endPoint - center;
      Angle = Math.Atan2(e * Plane.YAxis, e * Plane.XAxis);
      if (Angle <= 0)
        Angle += 2 * Math.PI;
    }

    public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0 && Angle > 0;

    public Point3d Center => Plane.Origin;

    /// <summary>The point at an angle from the start (radians).</summary>
    public Point3d PointAt(double t) => Plane.Origin + Plane.XAxis * (Radius * Math.Cos(t)) + Plane.YAxis * (Radius * Math.Sin(t));

    public Point3d StartPoint => PointAt(0);

    public Point3d MidPoint => PointAt(Angle / 2);

    public Point3d EndPoint => PointAt(Angle);
  }
}
