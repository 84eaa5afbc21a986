// Stand-in for the host SDK's circle value: a plane (origin at the centre) and a radius.
using System;

namespace Rhino.Geometry
{
  public struct Circle
  {
    public Plane Plane;
    public double Radius;

    public Circle(Plane plane, double radius) { Plane = plane; Radius = radius; }

    /// <summary>A circle in the world XY plane moved to center.</summary>
    public Circle(Point3d center, double radius) : this(new Plane(center, Vector3d.XAxis, Vector3d.YAxis), radius) { }

    public static Circle Unset => new Circle { Plane = Plane.Unset, Radius = RhinoMath.UnsetValue };

    public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0;

    public Point3d Center => Plane.Origin;

    public double Circumference => 2 * Math.PI * Radius;

    /// <summary>The point at an angle from the plane's X axis (radians).</summary>
    public Point3d PointAt(double t) => Plane.Origin + Plane.XAxis * (Radius * Math.Cos(t)) + Plane.YAxis * (Radius * Math.Sin(t));
  }
}
