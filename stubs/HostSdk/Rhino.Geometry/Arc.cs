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

    /// <summary>The arc along a circle from its start over angleRadians.</summary>
    public Arc(Circle circle, double angleRadians)
    {
      Plane = circle.Plane;
      Radius = circle.Radius;
      Angle = angleRadians;
    }

    /// <summary>The arc from startPoint, leaving it along tangentStart, to endPoint; unset when the end lies on the tangent line.</summary>
    public Arc(Point3d startPoint, Vector3d tangentStart, Point3d endPoint)
    {
      this = Unset;
      if (Circle.TryTangentPlane(startPoint, tangentStart, endPoint, out var plane, out var radius))
      {
        Plane = plane;
        Radius = radius;
        var e = endPoint - plane.Origin;
        Angle = Math.Atan2(e * plane.YAxis, e * plane.XAxis);
        if (Angle <= 0)
          Angle += 2 * Math.PI;
      }
    }

    /// <summary>The angles the arc spans (its plane's X axis at 0); setting it turns the start to T0.</summary>
    public Interval AngleDomain
    {
      get => new Interval(0, Angle);
      set
      {
        Plane = new Plane(Plane.Origin, Plane.XAxis * Math.Cos(value.T0) + Plane.YAxis * Math.Sin(value.T0), Plane.YAxis * Math.Cos(value.T0) - Plane.XAxis * Math.Sin(value.T0));
        Angle = value.T1 - value.T0;
      }
    }

    /// <summary>The arc in plane around its origin, from its X axis over angleRadians.</summary>
    public Arc(Plane plane, double radius, double angleRadians)
    {
      Plane = plane;
      Radius = radius;
      Angle = angleRadians;
    }

    /// <summary>The arc along a circle over an interval of angles from the circle's X axis.</summary>
    public Arc(Circle circle, Interval angleIntervalRadians) : this(circle, angleIntervalRadians.Length) { AngleDomain = angleIntervalRadians; }

    public static Arc Unset => new Arc { Plane = Plane.Unset, Radius = RhinoMath.UnsetValue, Angle = RhinoMath.UnsetValue };

    public double Length => Radius * Angle;

    /// <summary>The unit tangent at an angle from the start.</summary>
    public Vector3d TangentAt(double t) => Plane.XAxis * -Math.Sin(t) + Plane.YAxis * Math.Cos(t);

    /// <summary>The angle (in [0, Angle]) of the arc point closest to testPoint.</summary>
    public double ClosestParameter(Point3d testPoint)
    {
      var v = testPoint - Plane.Origin;
      var t = Math.Atan2(v * Plane.YAxis, v * Plane.XAxis);
      if (t < 0)
        t += 2 * Math.PI;
      if (t <= Angle)
        return t;
      return testPoint.DistanceTo(StartPoint) <= testPoint.DistanceTo(EndPoint) ? 0 : Angle;
    }

    public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0 && Angle > 0;

    public Point3d Center => Plane.Origin;

    /// <summary>The point at an angle from the start (radians).</summary>
    public Point3d PointAt(double t) => Plane.Origin + Plane.XAxis * (Radius * Math.Cos(t)) + Plane.YAxis * (Radius * Math.Sin(t));

    public Point3d StartPoint => PointAt(0);

    public Point3d MidPoint => PointAt(Angle / 2);

    public Point3d EndPoint => PointAt(Angle);

    /// <summary>The stand-in's arcs start at angle 0 of their plane.</summary>
    public double StartAngle => 0;

    public double EndAngle => Angle;

    /// <summary>Runs the arc the other way: the end becomes the start (its plane turns over).</summary>
    public bool Reverse()
    {
      if (!IsValid)
        return false;
      double c = Math.Cos(Angle), s = Math.Sin(Angle);
      Plane = new Plane(Plane.Origin, Plane.XAxis * c + Plane.YAxis * s, Plane.XAxis * s - Plane.YAxis * c);
      return true;
    }

  }
}
