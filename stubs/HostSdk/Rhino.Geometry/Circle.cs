// Stand-in for the host SDK's circle value: a plane and a radius.
using System;

namespace Rhino.Geometry
{
  public struct Circle
  {
    public Circle(Plane plane, double radius)
    {
      Plane = plane;
      Radius = radius;
    }

    public Plane Plane { get; set; }
    public double Radius { get; set; }
    public Point3d Center => Plane.Origin;

    /// <summary>The point at angle t (radians) from the plane's x-axis.</summary>
    public Point3d PointAt(double t) => Plane.Origin + Plane.XAxis * (Radius * Math.Cos(t)) + Plane.YAxis * (Radius * Math.Sin(t));
  }
}
